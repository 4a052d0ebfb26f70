/*
 * Runs the main menu: it sends button taps to help, leaderboard, play, sharing, rating and an ads
 * bar, and shows the best score. Update stops while paused or while the ads component reports a
 * full-screen ad on screen. Otherwise it turns the back or menu key into a rating screen and
 * touches into ButtonState presses and releases. LateUpdate shows the stored HighScore once. An
 * interstitial is requested the first time the ads component reports one available, at most once
 * per menu instance.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
	public AudioClip		m_buttonAudioClip;
	public GameObject		m_helpScreenPrefab;
	public GameObject		m_loadingScreenPrefab;
	public GameObject		m_ratingScreenPrefab;
	public GameObject		m_ratingScreenWithoutAdsPrefab;
	public TGAdsBarController	m_adsBarController;
	public FullScreenAdController m_fullScreenAdsController;
	public TGFancyLabel		m_bestScoreFL;
	/// <summary>
	/// Set on the first LateUpdate, so HighScore is read and drawn only once.
	/// </summary>
	private bool			m_bUpdated;

	private bool			m_bPause;
	
	private TGCustomAds		m_customAds;
	/// <summary>
	/// Set when an interstitial is requested; later availability callbacks then return early.
	/// </summary>
	private bool			m_bFullScreenAdsShown;
	
	// Use this for initialization
	void Start ()
	{
		Utilities.EnablePlusOneButton(true, 0, 0, 0, 1);
		
		GameObject obj = GameObject.FindGameObjectWithTag("TGCustomAds");
		m_customAds = (obj == null ? null : obj.GetComponent<TGCustomAds>());
		if (m_customAds != null)
		{
			m_customAds.SetDelegate(gameObject);
		}		
	}

	void OnDisable()
	{
		if (m_customAds != null)
		{
			m_customAds.SetDelegate(null);
		}
	}

	/// <summary>
	/// LateUpdate runs after the frame's Start and Update calls. HighScore is stored as a float and
	/// truncated before display.
	/// </summary>
	void LateUpdate()
	{
		if (!m_bUpdated)
		{
			m_bUpdated = true;
			m_bestScoreFL.SetNumber((int)PreviewLabs.PlayerPrefs.GetFloat("HighScore", 0.0f));
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_bPause)
		{
			return;
		}
		
		// When an ads component is present it must expose m_fullScreenAdsController; while that
		// controller's ad is displaying, all menu input is ignored.
		if (m_customAds != null && m_customAds.m_fullScreenAdsController.m_bAdsDisplaying)
		{
			return;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			m_bPause = true;
			
			Instantiate(m_ratingScreenPrefab, m_ratingScreenPrefab.transform.position, m_ratingScreenPrefab.transform.rotation);
			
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
					if (hit.transform.name == "HelpButton")
					{
						// The menu stays paused until ContinueFromPausedState is called.
						m_bPause = true;
						Instantiate(m_helpScreenPrefab, m_helpScreenPrefab.transform.position, m_helpScreenPrefab.transform.rotation);
					}
					else if (hit.transform.name == "LeaderboardButton")
					{
						// ShowReplay 0 makes LeaderboardController.ShowHideButtons move the Menu
						// and Replay buttons. The flush runs before the scene changes.
						PreviewLabs.PlayerPrefs.SetInt("ShowReplay", 0);
						PreviewLabs.PlayerPrefs.Flush();
						Application.LoadLevel("Leaderboard");
					}
					else if (hit.transform.name == "PlayButton")
					{
						// The loading screen is spawned first, and Invoke delays the scene load by
						// 0.2 seconds. The string passed to Invoke must match LaunchGamePlay's
						// name.
						Instantiate(m_loadingScreenPrefab, m_loadingScreenPrefab.transform.position, m_loadingScreenPrefab.transform.rotation);
						Invoke("LaunchGamePlay", 0.2f);
					}
					else if (hit.transform.name == "MoreFreeAppsButton")
					{
						Utilities.ShowMoreApps();
					}
					else if (hit.transform.name == "RateButton")
					{
						Utilities.GotoRating();
					}
					else if (hit.transform.name == "ShareButton")
					{
						Utilities.Share("Playing awesome game Deer Hunt Defense : ");
					}
					else if (m_adsBarController != null)
					{
						m_adsBarController.TappedOnButton(hit.transform.name);
					}
				}
			}
		}

		// Releases every button, whatever the ray hit.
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
	
	void LaunchGamePlay()
	{
		// Sets ShowHelp to 1 and flushes before GamePlay loads.
		PreviewLabs.PlayerPrefs.SetInt("ShowHelp", 1);
		PreviewLabs.PlayerPrefs.Flush();
		
		Application.LoadLevel("GamePlay");
	}
	
	public void ContinueFromPausedState()
	{
		m_bPause = false;
	}
	
	public void OnApplicationQuit()
	{
		Utilities.EndSessionLog();
	}

	public void OnCustomFullScreenAdsAvailableFromTGCustomAds()
	{
		if (m_bFullScreenAdsShown)
		{
			return;
		}
		
		if (m_customAds != null)
		{
			m_bFullScreenAdsShown = true;
			m_customAds.ShowInterstitial();
		}
	}

	public void OnCustomCustomFullScreenAdsStartedFromTGCustomAds()
	{
		m_bPause = true;
	}

	/// <summary>
	/// Only unpauses and logs; the scene does not change.
	/// </summary>
	public void OnCustomCustomFullScreenAdsClosedFromTGCustomAds()
	{
		m_bPause = false;
		
		Debug.Log("OnCustomCustomFullScreenAdsClosedFromTGCustomAds");
	}
}
