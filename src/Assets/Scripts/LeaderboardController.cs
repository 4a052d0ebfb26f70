/*
 * Shows a ten-row high-score table, puts the last run's score into it and lets the player name the
 * new entry. Start loads names and scores from PreviewLabs.PlayerPrefs into two parallel
 * ArrayLists, inserts the new score, saves, and copies the entries into the TextMesh rows. Update
 * then reveals the rows one at a time, polls the on-screen keyboard to rename the inserted row,
 * and blinks that row. Buttons are raycast hits on objects tagged Button. When an ads object
 * exists, Replay and Menu show an interstitial first, and the scene changes in the ad-closed
 * callback.
 */
using UnityEngine;
using System.Collections;

public class LeaderboardController : MonoBehaviour
{
	public GameObject	m_ratingScreenPrefab;
	public GameObject	m_ratingScreenWithoutAdsPrefab;
	
	public TextMesh		m_title;
	
	/// <summary>
	/// Rows are indexed up to m_names.Length and m_scores uses the same index, so m_scores must be
	/// at least as long as m_names; the ArrayLists, which hold ten or eleven entries, must be at
	/// least that long too.
	/// </summary>
	public TextMesh[]	m_names = new TextMesh[10];
	public TextMesh[]	m_scores = new TextMesh[10];
	
	public AudioClip	m_buttonAudioClip;
	public AudioClip	m_gameOverSoundAudioClip;
	
	public GameObject	m_globalScoreButton;
	/// <summary>
	/// Index of the next row to reveal, and the seconds left before it appears. Both start at zero,
	/// so row 0 shows on the first Update and the rest follow every 0.1 seconds.
	/// </summary>
	private int			m_enablingIndex;
	private float		m_enablingWaitTime;
	
	private TouchScreenKeyboard keyboard;
	/// <summary>
	/// Parallel lists, highest score first: index i of m_listNames names the score at index i of
	/// m_listScores. They start with ten entries and gain an eleventh when a score is inserted;
	/// only indices 0-9 are shown or saved.
	/// </summary>
	private ArrayList	m_listScores = new ArrayList();
	private ArrayList	m_listNames = new ArrayList();
	
	/// <summary>
	/// Blink colour for the inserted row; only its alpha changes.
	/// </summary>
	private Color		m_currentRowColor;
	/// <summary>
	/// Row that holds the score just inserted, or -1 when the last score did not enter the table.
	/// </summary>
	private int			m_currentlyInsertedIndex = -1;
	private string		inputText = "Your Name";
	
	private bool		m_bPause;
	
	private TGCustomAds	m_customAds;
	/// <summary>
	/// Scene chosen by the last Replay or Menu press: 1 is Menu and 2 is GamePlay. MoveToNextScreen
	/// does nothing for any other value, including the initial 0.
	/// </summary>
	private int			m_nextscreen;
	
	// Use this for initialization
	void Start ()
	{
		// Registers this GameObject with the ads component if one is tagged in the scene;
		// OnDisable clears the registration again.
		GameObject obj = GameObject.FindGameObjectWithTag("TGCustomAds");
		m_customAds = (obj == null ? null : obj.GetComponent<TGCustomAds>());
		if (m_customAds != null)
		{
			m_customAds.SetDelegate(gameObject);
		}
		
		if (m_globalScoreButton != null)
		{
			m_globalScoreButton.SetActive(false);
		}
		
		m_currentRowColor = Color.white;
		
		// Rows start hidden so that Update can reveal them one by one.
		for (int i=0; i<m_names.Length; i++)
		{
			m_names[i].renderer.enabled = false;
			m_scores[i].renderer.enabled = false;
		}
		
		// Defaults for any slot that LoadScoresFromPrefs leaves untouched.
		for (int i=0; i<10; i++)
		{
			m_listNames.Add("Your Name");
			m_listScores.Add(0);
		}
		
		LoadScoresFromPrefs();
		
		int last_score = 0;
		
		if (PreviewLabs.PlayerPrefs.GetString("CurrentScore") != null)
		{
			if (SoundManager.IsSoundEnabled())
			{
				AudioSource.PlayClipAtPoint(m_gameOverSoundAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
			}
			// The score is read as a float and truncated, so 12.9 becomes 12.
			last_score = (int)PreviewLabs.PlayerPrefs.GetFloat("CurrentScore", 0);
			
			if (last_score > 0)
			{
				// Finds the first slot with a strictly lower score. Example: with scores 100, 80,
				// 40, a last score of 50 goes in at index 2 and pushes 40 to index 3; a score tied
				// with 80 goes below 80. Every later entry moves down one, and the old tenth moves
				// to index 10, which is neither shown nor saved.
				for (int i=0; i<m_listScores.Count; i++)
				{
					if (last_score > (int)m_listScores[i])
					{
						m_listNames.Insert(i, "Your Name");
						m_listScores.Insert(i, last_score);
						m_currentlyInsertedIndex = i;
						// The keyboard opens only when the score enters the table; Update reads
						// its text.
						keyboard = TouchScreenKeyboard.Open(inputText, TouchScreenKeyboardType.Default);
						break;
					}
				}
				
				// Clears the stored last score and saves the table, whether or not the score
				// entered it.
				PreviewLabs.PlayerPrefs.SetString("CurrentScore", "0");
				SaveScoresIntoPrefs();
			}
		}
		
		// Copies the entries into the rows; the boxed score becomes text through string
		// concatenation.
		for (int i=0; i<m_names.Length; i++)
		{
			m_names[i].text = (string)m_listNames[i];
			m_scores[i].text = "" + m_listScores[i];
		}
		
		ShowHideButtons();
	}
	
	void OnDisable()
	{
		if (m_customAds != null)
		{
			m_customAds.SetDelegate(null);
		}
	}
	
	/// <summary>
	/// Acts only when ShowReplay is 0, which is also the value used when the key is missing. It
	/// then moves MenuButton to x = 2.5 and ReplayButton to x = 10 and keeps their y and z.
	/// MenuController sets ShowReplay to 0 before it loads this scene from its Leaderboard button.
	/// </summary>
	public void ShowHideButtons()
	{
		if (PreviewLabs.PlayerPrefs.GetInt("ShowReplay", 0) == 0)
		{
			GameObject[] buttons_array = GameObject.FindGameObjectsWithTag("Button");
			
			for (int i=0; i<buttons_array.Length; i++)
			{
				if (buttons_array[i].name == "MenuButton")
				{
					buttons_array[i].transform.position = new Vector3(2.5f, buttons_array[i].transform.position.y, buttons_array[i].transform.position.z);
				}
				else if (buttons_array[i].name == "ReplayButton")
				{
					buttons_array[i].transform.position = new Vector3(10, buttons_array[i].transform.position.y, buttons_array[i].transform.position.z);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Set by the back or menu key, or while an interstitial runs. Input, row reveal and blink
		// all stop until ContinueFromPausedState or the ad-closed callback clears it.
		if (m_bPause)
		{
			return;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			m_bPause = true;
			// Hides the title and every row before spawning the rating screen prefab.
			EnableScoreLines(false);
			Instantiate(m_ratingScreenPrefab, m_ratingScreenPrefab.transform.position, m_ratingScreenPrefab.transform.rotation);
			
			return;
		}
		
		HandleTouchActions();
		
		// Reveal step: counts 0.1 seconds down between rows and shows one name and score pair each
		// time the count expires.
		if (m_enablingIndex < m_names.Length)
		{
			m_enablingWaitTime -= Time.deltaTime;
			if (m_enablingWaitTime < 0)
			{
				m_names[m_enablingIndex].renderer.enabled = true;
				m_scores[m_enablingIndex].renderer.enabled = true;
				m_enablingIndex++;
				m_enablingWaitTime = 0.1f;
			}
		}
		
		// Runs only when Start inserted a score.
		if (m_currentlyInsertedIndex >= 0)
		{
			if (keyboard != null)
			{
				// The text is copied every frame while the player types. Once the keyboard reports
				// done, the text goes into the inserted slot, the table is saved and the rows
				// redrawn. Nulling the keyboard makes this happen only once.
				inputText = keyboard.text;
				
				if (keyboard.done)
				{
					m_listNames[m_currentlyInsertedIndex] = inputText;
					SaveScoresIntoPrefs();
					for (int i=0; i<m_names.Length; i++)
					{
						m_names[i].text = (string)m_listNames[i];
						m_scores[i].text = "" + m_listScores[i];
					}
					
					keyboard = null;
				}
			}
			
			
			// Blink: alpha rises 0.01 per frame and wraps to 0 once it passes 1. Starting from
			// white, whose alpha is 1, the first frame gives 1.01, which wraps to 0; a full
			// fade-in then takes about 100 frames.
			m_currentRowColor.a += 0.01f;
			if (m_currentRowColor.a > 1.0f)
			{
				m_currentRowColor.a = 0.0f;
			}
			
			m_names[m_currentlyInsertedIndex].renderer.material.color = m_currentRowColor;
			m_scores[m_currentlyInsertedIndex].renderer.material.color = m_currentRowColor;
		}
	}
	
	/// <summary>
	/// Reads rows 0-9 back from the TextMeshes into the lists and saves them.
	/// System.Convert.ToInt32 throws FormatException if a score row's text is not an integer.
	/// </summary>
	void SaveScoresChangesFromUI()
	{
		for (int i=0; i<10; i++)
		{
			m_listNames[i] = m_names[i].text;
			m_listScores[i] = System.Convert.ToInt32(m_scores[i].text);
		}
		
		SaveScoresIntoPrefs();
	}
	
	/// <summary>
	/// Fills slots 0-9 from keys such as TGHighScore3Name and TGHighScore3Score. A slot is
	/// overwritten only when the name lookup returns non-null.
	/// </summary>
	void LoadScoresFromPrefs()
	{
		for (int i=0; i<10; i++)
		{
			if (PreviewLabs.PlayerPrefs.GetString("TGHighScore" + i + "Name") != null)
			{
				m_listNames[i] = PreviewLabs.PlayerPrefs.GetString("TGHighScore" + i + "Name");
				m_listScores[i] = PreviewLabs.PlayerPrefs.GetInt("TGHighScore" + i + "Score");
			}
		}
	}
	
	/// <summary>
	/// Writes the same keys for slots 0-9 and flushes, so any eleventh entry is dropped.
	/// </summary>
	void SaveScoresIntoPrefs()
	{
		for (int i=0; i<10; i++)
		{
			PreviewLabs.PlayerPrefs.SetString("TGHighScore" + i + "Name", (string)m_listNames[i]);
			PreviewLabs.PlayerPrefs.SetInt("TGHighScore" + i + "Score", (int)m_listScores[i]);
		}
		
		PreviewLabs.PlayerPrefs.Flush();
	}

	/// <summary>
	/// On the three listed phone platforms only the first touch is followed, and it is dispatched
	/// by its phase; every other platform uses the left mouse button instead.
	/// </summary>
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
	/// Casts a ray from the main camera through the screen point for up to 1000 units. A hit on a
	/// collider tagged Button plays the click sound and marks that button pressed. Objects tagged
	/// Button must carry a ButtonState.
	/// </summary>
	void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit, 1000.0f))
		{
			if (hit.transform.tag == "Button")
			{
				if (SoundManager.IsSoundEnabled())
				{
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
				}
				
				ButtonState button_state = hit.transform.GetComponent<ButtonState>();
				button_state.TouchDown();
			}
		}
	}
	
	/// <summary>
	/// Acts only when the button under the release reports m_bPressed. Afterwards every
	/// Button-tagged object is released, whatever the ray hit.
	/// </summary>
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
					if (hit.transform.name == "ReplayButton")
					{
						// Replay and Menu record the target scene. With ads present, the ad-closed
						// callback loads it; without ads it loads at once.
						m_nextscreen = 2;
						if (m_customAds != null)
						{
							m_customAds.ShowInterstitial();
						}
						else
						{
							MoveToNextScreen();
						}
					}
					else if (hit.transform.name == "MenuButton")
					{
						m_nextscreen = 1;
						if (m_customAds != null)
						{
							m_customAds.ShowInterstitial();
						}
						else
						{
							MoveToNextScreen();
						}
					}
					else if (hit.transform.name == "ShareButton")
					{
						// Shares the score in slot 0, the top of the table, which need not be the
						// last run's score.
						Utilities.Share("I Scored :" + PreviewLabs.PlayerPrefs.GetInt("TGHighScore" + 0 + "Score") + " points in Fly Floppy Bird");
					}
					else if (hit.transform.name == "RateButton")
					{
						Utilities.GotoRating();
					}
					else if (hit.transform.name == "GlobalScoresButton")
					{
						Utilities.ShowLeaderBoard(0);
					}
				}
			}
		}

		// Releases every button so that none stays pressed after the pointer leaves it.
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
	
	/// <summary>
	/// Ends the pause set by the back key. It also shows every row, including rows the reveal has
	/// not reached yet.
	/// </summary>
	public void ContinueFromPausedState()
	{
		m_bPause = false;
		EnableScoreLines(true);
	}
	
	void EnableScoreLines(bool bEnable)
	{
		m_title.renderer.enabled = bEnable;
		
		for (int i=0; i<m_names.Length; i++)
		{
			m_names[i].renderer.enabled = bEnable;
			m_scores[i].renderer.enabled = bEnable;
		}
	}
	
	public void OnApplicationQuit()
	{
		Utilities.EndSessionLog();
	}
	
	void MoveToNextScreen()
	{
		if (m_nextscreen == 1)
		{
			Application.LoadLevel("Menu");
		}
		else if (m_nextscreen == 2)
		{
			Application.LoadLevel("GamePlay");
		}
	}
	
	public void OnCustomFullScreenAdsAvailableFromTGCustomAds()
	{
	}

	/// <summary>
	/// The ad-started callback pauses input; the closed callback unpauses and loads the scene
	/// chosen in TouchUpAt.
	/// </summary>
	public void OnCustomCustomFullScreenAdsStartedFromTGCustomAds()
	{
		m_bPause = true;
	}

	public void OnCustomCustomFullScreenAdsClosedFromTGCustomAds()
	{
		m_bPause = false;
		
		MoveToNextScreen();
	}

}
