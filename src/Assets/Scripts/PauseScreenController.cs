/*
 * Pause overlay that resumes play, returns to the menu, or toggles sound. Start sets the sound
 * button to state 2 when sound is on and 1 when it is off, and the Sound button repeats that after
 * each toggle. The back key and the Continue button both call
 * GameController.ContinueFromPausedState and destroy this overlay: the key at once, the button
 * after 0.1 seconds. Touches press Button-tagged colliders, act on release only when that button
 * was pressed, and then release every button.
 */
using UnityEngine;

public class PauseScreenController : MonoBehaviour
{
	public AudioClip	m_buttonAudioClip;
	public GameObject	m_soundButton;
	
	// Use this for initialization
	void Start ()
	{
		if (SoundManager.IsSoundEnabled())
		{
			m_soundButton.GetComponent<ButtonState>().SetState(2);
		}
		else
		{
			m_soundButton.GetComponent<ButtonState>().SetState(1);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Only the Escape key is checked here, not Menu. The GameController is optional.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameObject game_controller_obj = GameObject.FindGameObjectWithTag("GameController");
			
			if (game_controller_obj)
			{
				game_controller_obj.GetComponent<GameController>().ContinueFromPausedState();
			}
			
			Object.DestroyObject(gameObject);
			return;
		}
		
		HandleTouchActions();
	}
	
	void HandleTouchActions()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsPhone8 || Application.platform == RuntimePlatform.BB10Player)
		{
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					TouchDownAt(Input.GetTouch(0).position);
				}
			}
			
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					TouchUpAt(Input.GetTouch(0).position);
				}
			}
			
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					TouchCanceled(Input.GetTouch(0).position);
				}
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				TouchDownAt(Input.mousePosition);
			}
			
			if (Input.GetMouseButtonUp(0))
			{
				TouchUpAt(Input.mousePosition);
			}
		}
	}
	
	/// <summary>
	/// Marks the hit button pressed and then plays the click sound if sound is on at that moment.
	/// </summary>
	void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit, 1000.0f))
		{
			if (hit.transform.tag == "Button")
			{
				ButtonState button_state = hit.transform.GetComponent<ButtonState>();
				button_state.TouchDown();
				
				if (SoundManager.IsSoundEnabled())
				{
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
				}
			}
		}
	}
	
	void TouchUpAt(Vector3 position)
	{	
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit, 1000.0f))
		{
			if (hit.transform.tag == "Button")
			{
				ButtonState button_state = hit.transform.GetComponent<ButtonState>();
				if (button_state.m_bPressed)
				{
					if (hit.transform.name == "ContinueButton")
					{
						GameObject game_controller_obj = GameObject.FindGameObjectWithTag("GameController");
						
						if (game_controller_obj)
						{
							game_controller_obj.GetComponent<GameController>().ContinueFromPausedState();
						}
						
						// Returns before the release loop below, so button states are not reset on
						// this path.
						Object.DestroyObject(gameObject, 0.1f);
						return;
					}
					else if (hit.transform.name == "MenuButton")
					{
						Application.LoadLevel("Menu");
					}	
					else if (hit.transform.name == "SoundButton")
					{
						// Flips the global sound flag, refreshes the icon, and asks GameController
						// to apply the change to background sounds.
						SoundManager.SetSoundEnabled(!SoundManager.IsSoundEnabled());
						
						if (SoundManager.IsSoundEnabled())
						{
							m_soundButton.GetComponent<ButtonState>().SetState(2);
						}
						else
						{
							m_soundButton.GetComponent<ButtonState>().SetState(1);
						}
						
						GameObject game_controller_obj = GameObject.FindGameObjectWithTag("GameController");
						if (game_controller_obj)
						{
							game_controller_obj.GetComponent<GameController>().WorkOnBackgroundSounds();
						}
					}
				}
			}
		}

		GameObject[] buttons_array = GameObject.FindGameObjectsWithTag("Button");
		
		for (int i=0; i<buttons_array.Length; i++)
		{
			ButtonState button_state = buttons_array[i].GetComponent<ButtonState>();
			if (button_state != null)
			{
				button_state.TouchUp();
			}
		}
	}

	void TouchCanceled(Vector3 position)
	{
		GameObject[] buttons_array = GameObject.FindGameObjectsWithTag("Button");
		
		for (int i=0; i<buttons_array.Length; i++)
		{
			ButtonState button_state = buttons_array[i].GetComponent<ButtonState>();
			if (button_state != null)
			{
				button_state.TouchUp();
			}
		}
	}
}
