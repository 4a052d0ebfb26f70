/*
 * Drives the game-over screen: the first LateUpdate shows the last and best scores that
 * GameController saved in PlayerPrefs. Replay and Menu record the target scene in m_nextscreen. If
 * a TGCustomAds object was found, they show an interstitial and let its closed callback call
 * MoveToNextScreen; otherwise they load the scene at once. Start registers this object as the ads
 * delegate and OnDisable unregisters it. While an ad is showing, m_bPause blocks all input.
 */
using UnityEngine;

public class GameOverController : MonoBehaviour
{
	public AudioClip	m_buttonAudioClip;
	public TGFancyLabel	m_scoreFL;
	public TGFancyLabel	m_bestScoreFL;
	
	private bool m_bUpdated = false;
	private TGCustomAds	m_customAds;
	private int			m_nextscreen = 0;	// 1 - for main screen, 2 - for new game
	/// <summary>
	/// Set while an interstitial is on screen, so input is ignored.
	/// </summary>
	private bool 		m_bPause = false;
        
	// Use this for initialization
	void Start ()
	{
		GameObject go = GameObject.FindGameObjectWithTag("TGCustomAds");
		// Ads are optional: with no object tagged TGCustomAds, every ads call below is skipped.
		m_customAds =(null == go) ? null : go.GetComponent<TGCustomAds>();
		
		if (null != m_customAds)
		{
			m_customAds.SetDelegate(gameObject);
		}
	}
	
	void OnDisable()
	{
		if (null != m_customAds)
		{
			m_customAds.SetDelegate(null);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_bPause == true)
			return;
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape restarts play at once, with no interstitial.
			Application.LoadLevel("GamePlay");
			return;
		}
		
		HandleTouchActions();
	}
	
	void LateUpdate()
	{
		// The scores are read once, not every frame.
		if (false == m_bUpdated)
		{
			m_bUpdated = true;
			m_scoreFL.SetNumber((int)PreviewLabs.PlayerPrefs.GetFloat("CurrentScore", 0));
			m_bestScoreFL.SetNumber((int)PreviewLabs.PlayerPrefs.GetFloat("HighScore", 0));
		}
	}
	
	void HandleTouchActions()
	{
		if (Application.platform == RuntimePlatform.Android || 
			Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.MetroPlayerARM)
		{
			// Each phase check repeats the touchCount test and reads only the first touch.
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
		// Uses a 3D ray of 1000 units, so only 3D colliders register as buttons.
		Ray ray = Camera.main.ScreenPointToRay(position);

		RaycastHit hitInfo;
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
				// The button acts only if the press began on it, which leaves m_bPressed set.
				if (buttonState.m_bPressed == true)
				{
					if ( "ReplayButton" == hitInfo.transform.name )
					{
						// m_nextscreen must be set before the ad is shown, because the ad's closed
						// callback reads it.
						m_nextscreen = 2;
						if (null != m_customAds)
						{
							m_customAds.ShowInterstitial();
						}
						else
							MoveToNextScreen();
					}
					else if ( "ShareButton" == hitInfo.transform.name )
					{
						Utilities.Share("Playing Action game Deer Hunt Defense : ");
					}
					else if ( "MenuButton" == hitInfo.transform.name )
					{
						m_nextscreen = 1;
						if (null != m_customAds)
						{
							m_customAds.ShowInterstitial();
						}
						else
							MoveToNextScreen();
					}
					else if ( "RateButton" == hitInfo.transform.name )
					{
						Utilities.GotoRating();
					}
				}
			}
		}
		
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
	
	//--------------------------------------
	// Methods
	//--------------------------------------
	void MoveToNextScreen()
	{
		// Any other value, including the initial 0, leaves the screen unchanged.
		if (m_nextscreen == 1)
			Application.LoadLevel("Menu");
		else if (m_nextscreen == 2)
			Application.LoadLevel("GamePlay");
	}
	
	public void OnCustomFullScreenAdsAvailableFromTGCustomAds()
	{
	}
	
	public void OnCustomCustomFullScreenAdsStartedFromTGCustomAds()
	{
		m_bPause = true;
	}
	
	/// <summary>
	/// Called when the ad closes: unpauses, then loads whichever scene the button chose.
	/// </summary>
	public void OnCustomCustomFullScreenAdsClosedFromTGCustomAds()
	{
		m_bPause = false;
		MoveToNextScreen();
	}
}
