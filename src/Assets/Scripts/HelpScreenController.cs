/*
 * Drives the help overlay. Pressing Escape, or releasing on CloseButton after pressing it, calls
 * ContinueFromPausedState on whichever GameController or MenuController is present and then
 * destroys the overlay. Escape destroys it at once, and the close button after 0.1 s. Input
 * handling is the same as on the other screens: first touch or left mouse, a 3D raycast, and all
 * buttons released on touch up or cancel.
 */
using UnityEngine;

public class HelpScreenController : MonoBehaviour
{	
	public AudioClip	m_buttonAudioClip;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Either controller may be missing, depending on the scene, so each is looked up by
			// tag and null-checked.
			GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
			if (gameController)
			{
				gameController.GetComponent<GameController>().ContinueFromPausedState();
			}
			
			GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
			if (menuController)
			{
				menuController.GetComponent<MenuController>().ContinueFromPausedState();
			}
			
			GameObject.DestroyObject(this.gameObject);
			return;
		}
		
		HandleTouchActions();
	}
	
	void HandleTouchActions()
	{
		if (Application.platform == RuntimePlatform.Android || 
			Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.MetroPlayerARM)
		{
			if (Input.touchCount > 0)
				if (Input.GetTouch(0).phase == TouchPhase.Began)
					TouchDownAt(Input.GetTouch(0).position);
			
			if (Input.touchCount > 0)
				if (Input.GetTouch(0).phase == TouchPhase.Ended)
					TouchUpAt(Input.GetTouch(0).position);
			
			if (Input.touchCount > 0)
				if (Input.GetTouch(0).phase == TouchPhase.Canceled)
					TouchCanceled(Input.GetTouch(0).position);
		}
		else
		{
			if (Input.GetMouseButtonDown(0) == true)
				TouchDownAt(Input.mousePosition);
			
			if (Input.GetMouseButtonUp(0) == true)
				TouchUpAt(Input.mousePosition);
		}
	}
	
	void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hitInfo;
		// Uses a 3D ray of 1000 units against 3D colliders.
		if (Physics.Raycast(ray, out hitInfo, 1000.0f))
		{
			if (hitInfo.transform.tag == "Button")
			{
				ButtonState buttonState = hitInfo.transform.GetComponent<ButtonState>();
				buttonState.TouchDown();
				
				if (SoundManager.IsSoundEnabled())
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
			}
		}
	}
	
	void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, 1000.0f))
		{
			if (hitInfo.transform.tag == "Button")
			{
				ButtonState buttonState = hitInfo.transform.GetComponent<ButtonState>();
				// The close action fires only if the press began on this button.
				if (buttonState.m_bPressed == true)
				{
					if ( "CloseButton" == hitInfo.transform.name )
					{
						GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
						if (gameController)
						{
							gameController.GetComponent<GameController>().ContinueFromPausedState();
						}
						
						GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
						if (menuController)
						{
							menuController.GetComponent<MenuController>().ContinueFromPausedState();
						}
						
						// The object is destroyed after 0.1 s. The return skips the button reset
						// below, because the overlay is going away.
						GameObject.DestroyObject(this.gameObject, 0.1f);
						return;
					}
				}
			}
		}
		
		// Releases every button so none stays pressed after the pointer slides off it.
		GameObject[] buttonObjects = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < buttonObjects.Length; ++i)
		{
			ButtonState buttonState = buttonObjects[i].GetComponent<ButtonState>();
			if (null != buttonState)
			{
				buttonState.TouchUp();
			}
		}
	}
	
	void TouchCanceled(Vector3 position)
	{
		GameObject[] buttonObjects = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < buttonObjects.Length; ++i)
		{
			ButtonState buttonState = buttonObjects[i].GetComponent<ButtonState>();
			if (null != buttonState)
			{
				buttonState.TouchUp();
			}
		}
	}
}
