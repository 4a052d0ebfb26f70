/*
 * Runs one round of play: Start spawns the player and one kinematic opponent, then either shows
 * the help screen on the very first launch (paused) or starts the game two seconds later.
 * StartGame releases the opponents and, every four seconds, a coroutine spawns another opponent at
 * a random free point, which grows in from zero scale. The score is the seconds since StartGame
 * plus 10 for each clean hit, and a dirty hit on a grown opponent ends the round. ShowGameOver
 * saves the scores to PlayerPrefs for the game-over screen. Dragging works as a handshake:
 * TouchMovedAt, called from Update, records a target position, and FixedUpdate applies it on the
 * next physics step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PreviewLabs;

public class GameController : MonoBehaviour, LevelInfo
{	
	public AudioClip			m_buttonAudioClip;
	public GameObject			m_ratingScreenPrefab;
	public GameObject			m_ratingScreenWithoutAdsPrefab;
	public GameObject			m_pauseScreenPrefab;
	public AudioClip			m_playerHitOpponentAudioClip;
	public AudioClip			m_playerScoresAudioClip;
	public AudioClip			m_playerDestroyAudioClip;
	public GameObject			m_playerPrefab;
	public GameObject[]			m_opponentPlayerPrefabs;
	public TGFancyLabel			m_scoreLabel;
	public float				m_minX; 
	public float				m_maxX;
	public float				m_minY;
	public float				m_maxY;
	public GameObject			m_greenParticlePrefab;
	public GameObject			m_blueParticlePrefab;
	public GameObject			m_gameOverPrefab;
	public GameObject			m_helpPrefab;
	public AudioClip			m_createNewAudioClip;
	public AudioClip			m_gameOverAudioClip;
	public AudioClip			m_highScoreAudioClip;
	public GameObject			m_highScoreGO;
	
	/// <summary>
	/// When true, Update does nothing. Escape or Menu, the pause button and the first-run help set
	/// it, and only ContinueFromPausedState clears it.
	/// </summary>
	private bool				m_bPause = false;
	/// <summary>
	/// Used only for mouse input: true between mouse down and mouse up, so each frame in between is
	/// forwarded as a move.
	/// </summary>
	private bool				m_bMouseTracking = false;
	private bool				m_bDragging = false;
	/// <summary>
	/// Set by a dirty collision and never cleared within the scene. It stops Update, new spawns and
	/// further collision handling.
	/// </summary>
	public bool					m_bGameOver = false;
	private bool				m_bGameStarted = false;
	/// <summary>
	/// Makes the high-score animation play at most once per round.
	/// </summary>
	private bool				m_bHighScoreAnimationDone;
	private List<GameObject>	m_opponents = new List<GameObject>();
	
	private GameObject			m_player;
	/// <summary>
	/// Offset from the player to the hit transform, taken at touch down and added to every later
	/// touch position.
	/// </summary>
	private Vector2				m_dragDisplacement = Vector2.zero;
	/// <summary>
	/// Set in TouchMovedAt and consumed by the next FixedUpdate, which moves the player to
	/// m_playerTargetPosition.
	/// </summary>
	private bool				m_bPlayerForceAdded = false;
	private Vector3				m_playerTargetPosition = Vector3.zero;
	
	private float				m_startTime = 0;
	/// <summary>
	/// Ten points for each clean hit, added on top of the elapsed seconds.
	/// </summary>
	private int					m_bonusScore = 0;	
	private float				m_score = 0;
	/// <summary>
	/// Best score stored before this round. Update compares against it for the animation, and
	/// ShowGameOver compares against it before saving.
	/// </summary>
	private float				m_oldHighScore = 0;
	
	// Use this for initialization
	void Start ()
	{
		// The loop runs only for i = 0, so one opponent is placed at (0, -3 + 6*0) = (0, -3).
		for (int i = 0; i < 1; ++i)
		{
			// The prefab index comes from TGUnityUtilities.RandomNumber with bounds 0 and Length -
			// 1.
			GameObject prefab = m_opponentPlayerPrefabs[ TGUnityUtilities.RandomNumber(0, m_opponentPlayerPrefabs.Length - 1) ];
			GameObject opponent = (GameObject)GameObject.Instantiate(prefab, new Vector2(0, -3 + 6 * i), prefab.transform.rotation);
			// Kinematic, so this opponent stays put until StartGame makes it dynamic.
			opponent.rigidbody2D.isKinematic = true;
			m_opponents.Add(opponent);
		}
		
		m_player = (GameObject)GameObject.Instantiate(m_playerPrefab, Vector2.zero, m_playerPrefab.transform.rotation);
		m_player.rigidbody2D.isKinematic = false;
		
		m_oldHighScore = PreviewLabs.PlayerPrefs.GetFloat("HighScore", 0);
		m_startTime = Time.time;
		// ShowHelp defaults to 1, so only the first launch gets here. It is written as 0 and
		// flushed at once so later launches skip help. StartGame is not scheduled here;
		// ContinueFromPausedState does that when the help screen closes.
		if (PreviewLabs.PlayerPrefs.GetInt("ShowHelp", 1) == 1)
		{
			PreviewLabs.PlayerPrefs.SetInt("ShowHelp", 0);
			PreviewLabs.PlayerPrefs.Flush();
			
			m_bPause = true;
			GameObject.Instantiate(m_helpPrefab, m_helpPrefab.transform.position, m_helpPrefab.transform.rotation);
		}
		else
		{
			// Gives the player two seconds before opponents start moving.
			Invoke("StartGame", 2f);
		}
		
		WorkOnBackgroundSounds();
	}
	
	/// <summary>
	/// Makes every opponent in the list dynamic with velocity (-3, 3) and sets its timeout to 7. It
	/// then resets the start time and score so the waiting period is not counted. InvokeRepeating
	/// fires CreateNewOpponent at once and then every 4 seconds.
	/// </summary>
	void StartGame()
	{
		for (int i = 0; i < m_opponents.Count; ++i)
		{
			GameObject opponent = m_opponents[i];
			opponent.rigidbody2D.isKinematic = false;
			opponent.rigidbody2D.velocity = new Vector2(-3, 3);
			opponent.GetComponent<Opponent>().SetTimeOut(7);
		}
		
		m_bGameStarted = true;
		
		m_startTime = Time.time;
		m_score = 0;
		InvokeRepeating("CreateNewOpponent", 0, 4);
	}
	
	void CreateNewOpponent()
	{
		// The repeating invoke keeps firing after game over; this return is what stops new spawns.
		if (m_bGameOver == true)
			return;
		
		// Find new position that dont has any other collider in it
		StartCoroutine("TryToCreateNewOpponent");
	}
	
	/// <summary>
	/// Picks random points inside the m_minX..m_maxX, m_minY..m_maxY box and rejects any point that
	/// lies inside an existing opponent's renderer bounds. It retries every 0.05 s until a point is
	/// free. Only the point is tested, not the new opponent's size.
	/// </summary>
	IEnumerator TryToCreateNewOpponent()
	{
		Vector3 newPosition = Vector3.zero;
		
		while (true)
		{
			newPosition.x = Random.Range(m_minX, m_maxX);
			newPosition.y = Random.Range(m_minY, m_maxY);
			
			bool bColliding = false;
			for (int i = 0; i < m_opponents.Count; ++i)
			{
				GameObject storedOpponent = m_opponents[i];
				
				if (storedOpponent.renderer.bounds.Contains(newPosition))
				{
					bColliding = true;
					break;
				}
			}
			
			if (false == bColliding)
			{
				break;
			}
			
			yield return new WaitForSeconds(0.05f);
		}
		
		GameObject prefab = m_opponentPlayerPrefabs[ TGUnityUtilities.RandomNumber(0, m_opponentPlayerPrefabs.Length - 1) ];
		GameObject opponent = (GameObject)GameObject.Instantiate(prefab, newPosition, prefab.transform.rotation);
		opponent.rigidbody2D.isKinematic = false;
		
		// An xRand of 1 gives -1 on x and any other value gives +1; a yRand of 3 gives -1 on y and
		// any other value gives +1. The opponent therefore starts on a diagonal, for example (-1,
		// 1).
		int xRand = TGUnityUtilities.RandomNumber(1, 2);
		int yRand = TGUnityUtilities.RandomNumber(3, 4);
		
		opponent.rigidbody2D.velocity = new Vector2((xRand == 1) ? -1 : 1, (yRand == 3) ? -1 : 1);
		opponent.GetComponent<Opponent>().SetTimeOut(10);
		
		// Starts invisible and is added to the list before growing, so later spawn searches
		// already avoid its bounds.
		opponent.transform.localScale = Vector3.zero;
		m_opponents.Add(opponent);
		
		if (false == m_bGameOver && SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_createNewAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
		
		// Grows by 0.02 every 0.05 s, which takes roughly 50 steps, or about 2.5 s, to reach full
		// size. Scale passes the 0.3 threshold used in PlayerCollidedWithOpponent after about 15
		// steps, or 0.75 s.
		float scale = 0;
		while (scale < 1)
		{
			scale += 0.02f;
			opponent.transform.localScale = new Vector3(scale, scale, scale);
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	/// <summary>
	/// A clean hit (bDirty false) plays sounds and a particle, removes the opponent and adds 10
	/// bonus points. A dirty hit ends the round, unless the opponent is still at scale 0.3 or
	/// below, in which case it is ignored. Nothing happens once the game is over.
	/// </summary>
	public void PlayerCollidedWithOpponent(bool bDirty, GameObject go)
	{
		if (m_bGameOver == true)
			return;
		
		if (bDirty == false)
		{
			if (SoundManager.IsSoundEnabled())
			{
				AudioSource.PlayClipAtPoint(m_playerHitOpponentAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
				AudioSource.PlayClipAtPoint(m_playerScoresAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
			}
			
			GameObject particle = (GameObject)Instantiate(m_greenParticlePrefab, go.transform.position, m_greenParticlePrefab.transform.rotation);
			Destroy(particle, 0.5f);
			
			// Taken out of the list before destroying it, so the spawn search never reads the
			// bounds of a destroyed object.
			m_opponents.Remove(go);
			Destroy(go);
			
			m_bonusScore += 10;
		}
		else
		{
			// An opponent still growing in, with scale 0.3 or less, cannot kill the player.
			if (go.transform.localScale.x <= 0.3f)
				return;
			
			if (SoundManager.IsSoundEnabled())
				AudioSource.PlayClipAtPoint(m_playerDestroyAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
			
			GameObject particle = (GameObject)Instantiate(m_greenParticlePrefab, go.transform.position, m_greenParticlePrefab.transform.rotation);
			Destroy(particle, 0.5f);
			
			m_bGameOver = true;
			Destroy(m_player);
			m_player = null;
			
			// Waits one second so the hit effects can play before the game-over screen appears.
			Invoke("ShowGameOver", 1.0f);
		}
	}
	
	/// <summary>
	/// Stores the final score as CurrentScore and raises HighScore only if it was beaten. It
	/// flushes before creating the game-over screen, whose controller reads both keys.
	/// </summary>
	void ShowGameOver()
	{
		if (SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_gameOverAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
		
		PreviewLabs.PlayerPrefs.SetFloat("CurrentScore", m_score);
		if (m_score > m_oldHighScore)
			PreviewLabs.PlayerPrefs.SetFloat("HighScore", m_score);
		
		PreviewLabs.PlayerPrefs.Flush();
		GameObject.Instantiate(m_gameOverPrefab, m_gameOverPrefab.transform.position, m_gameOverPrefab.transform.rotation);
	}
	
	/// <summary>
	/// Runs once for each recorded move. It places the player exactly at the drag target and
	/// cancels any velocity, including the impulse from TouchMovedAt, then clears the flag.
	/// </summary>
	void FixedUpdate() 
	{
		if (m_bPlayerForceAdded == true)
		{
			m_player.transform.position = m_playerTargetPosition;
			m_player.rigidbody2D.velocity = Vector2.zero;
			m_bPlayerForceAdded = false;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While paused or after game over, input, score and timer display all freeze.
		if (m_bPause == true || m_bGameOver == true)
			return;
		
		// Escape or Menu pauses the game and opens the rating screen. ContinueFromPausedState is
		// what resumes play.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			m_bPause = true;
			GameObject.Instantiate(m_ratingScreenPrefab, m_ratingScreenPrefab.transform.position, m_ratingScreenPrefab.transform.rotation);
			return;
		}
		
		HandleTouchActions();
		
		if (m_bGameStarted == true)
		{
			// Example: 12.4 s after StartGame with two clean hits gives 12.4 + 20 = 32.4, and the
			// label shows 32.
			m_score = Time.time - m_startTime + m_bonusScore;
			m_scoreLabel.SetNumber((int)m_score);	
			
			if (m_bHighScoreAnimationDone == false && m_score > m_oldHighScore)
			{
				m_bHighScoreAnimationDone = true;
				m_highScoreGO.animation.Play();
			}
		}
	}	
	
	void HandleTouchActions()
	{
		// On these platforms only the first touch is read, and its phase decides the handler.
		// Every other platform uses the left mouse button.
		if (Application.platform == RuntimePlatform.Android || 
			Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.MetroPlayerARM)
		{
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					// TouchBegan
					TouchDownAt(Input.GetTouch(0).position);
				}	
				else if (Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					// TouchMove
					TouchMovedAt(Input.GetTouch(0).position);
				}
				else if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					// TouchPhase.Ended
					TouchUpAt(Input.GetTouch(0).position);
				}
				else if (Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					// TouchCanceled
					TouchCanceled(Input.GetTouch(0).position);
				}
			}
		}
		else
		{
			// While the button is held, TouchMovedAt runs every frame even if the mouse did not
			// move.
			if (Input.GetMouseButtonDown(0) == true && m_bMouseTracking == false)
			{
				TouchDownAt(Input.mousePosition);
				m_bMouseTracking = true;
			}
			else if (Input.GetMouseButtonUp(0) == true)
			{
				TouchUpAt(Input.mousePosition);
				m_bMouseTracking = false;
			}
			else if (m_bMouseTracking == true)
			{
				TouchMovedAt(Input.mousePosition);
			}
		}
	}
	
	/// <summary>
	/// Casts a 2D ray with a zero direction from the world point, which works as a point test
	/// against 2D colliders. A button is pressed and clicks; the player starts a drag.
	/// </summary>
	void TouchDownAt(Vector3 position)
	{
		Vector3 touchPosition = Camera.main.ScreenToWorldPoint(position);
		RaycastHit2D hitInfo = Physics2D.Raycast(touchPosition, Vector2.zero);
		
		if (hitInfo.collider != null)
		{
			Debug.Log(hitInfo.transform.tag);
			if (hitInfo.transform.tag == "Button")
			{
				ButtonState buttonState = hitInfo.transform.GetComponent<ButtonState>();
				buttonState.TouchDown();
				
				if (SoundManager.IsSoundEnabled())
				{
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
				}
			}
			else if (hitInfo.transform.tag == "Player")
			{
				m_bDragging = true;
				
				// Offset of the hit transform from the player. It is zero when the collider
				// belongs to the player object itself.
				m_dragDisplacement.x = hitInfo.transform.position.x - m_player.transform.position.x;
				m_dragDisplacement.y = hitInfo.transform.position.y - m_player.transform.position.y;
			}
		}
	}
	
	/// <summary>
	/// The target is the touch position plus the drag offset. A fixed impulse of 2 is pushed toward
	/// it. Example: player at (0, 0) and target at (3, 4) gives a normalized delta of (0.6, 0.8)
	/// and an impulse of (1.2, 1.6). A zero delta normalizes to zero and adds no force.
	/// </summary>
	void TouchMovedAt(Vector3 position)
	{
		if (m_bDragging == false)
			return;
		
		Vector3 touchPosition = Camera.main.ScreenToWorldPoint(position);
		Vector2 newPosition = new Vector2( touchPosition.x + m_dragDisplacement.x,
										   touchPosition.y + m_dragDisplacement.y);
		
		Vector2 oldPosition = new Vector2( m_player.transform.position.x,
										   m_player.transform.position.y);
		
		const float magnitude = 2.0f;
		
		Vector2 delta = newPosition - oldPosition;
		m_player.rigidbody2D.AddForce(delta.normalized * magnitude, ForceMode2D.Impulse);
		
		m_playerTargetPosition.x = newPosition.x;
		m_playerTargetPosition.y = newPosition.y;
		m_bPlayerForceAdded = true;
	}
	
	/// <summary>
	/// Uses a 3D ray of 1000 units, so only 3D colliders count here. A button acts only if it is
	/// still marked pressed from touch down. After that the drag ends and every button is released.
	/// </summary>
	void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, 1000.0f))
		{
			if (hitInfo.transform.tag == "Button")
			{
				ButtonState buttonState = hitInfo.transform.GetComponent<ButtonState>();
				if (buttonState.m_bPressed == true)
				{
					if ( "PauseButton" == hitInfo.transform.name )
					{
						m_bPause = true;
						
						GameObject.Instantiate(
							m_pauseScreenPrefab, 
							m_pauseScreenPrefab.transform.position, 
							m_pauseScreenPrefab.transform.rotation);
					}
				}
			}
		}
		
		m_bDragging = false;
		
		// make sure there are no buttons stuck in pressed state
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
	
	/// <summary>
	/// Same cleanup as TouchUpAt, but no button action fires.
	/// </summary>
	void TouchCanceled(Vector3 position)
	{
		m_bDragging = false;
		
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
	
	//----------------------------------------------------------
	// HELPER FUNCTIONS THAT SAVE OR RESTORE VARIABLES
	//----------------------------------------------------------
	// Functions to get and set variables for load and save game
	public string GetAsString()
	{
		return string.Empty;
	}
	
	/// <summary>
	/// Clears the pause. If the round has not started and no start is queued, StartGame is
	/// scheduled in one second; this is how play begins after the first-run help. The IsInvoking
	/// check avoids a second start when a pause ends during the initial two-second delay.
	/// </summary>
	public void ContinueFromPausedState()
	{
		m_bPause = false;
		if (false == m_bGameStarted && false == IsInvoking("StartGame"))
			Invoke("StartGame", 1f);
	}
	
	//--------------------
	// Other Methods
	//--------------------
	public void WorkOnBackgroundSounds()
	{
		// Plays or stops the AudioSource on this object to match the current sound setting.
		if (SoundManager.IsSoundEnabled())
			audio.Play();
		else
			audio.Stop();
	}
	
	public void OnApplicationQuit()
	{
		Utilities.EndSessionLog();
	}
}
