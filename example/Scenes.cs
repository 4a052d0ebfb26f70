// Builds the scenes that the scripts load, in place of the project's scene files (not in the files):
// the objects, tags, names, prefabs and field values that the scripts use. Sprites and clips are
// named placeholders; positions are world units on a portrait field about 5 wide and 8 high.
using UnityEngine;

/// <summary>
/// Engine.Start and each level load look the builder up by these names; a name missing here makes
/// the dictionary lookup throw KeyNotFoundException, so this must run before Engine.Start.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Menu", BuildMenu);
		Engine.RegisterScene("GamePlay", BuildGamePlay);
		Engine.RegisterScene("Leaderboard", BuildLeaderboard);
	}
	
	static void BuildMenu()
	{
		BuildCommon();
		GameObject go = Make("MenuController", 0, 0, 0, null, null);
		go.tag = "MenuController";
		MenuController menu = go.AddComponent<MenuController>();
		menu.m_buttonAudioClip = NewClip("Button");
		menu.m_bestScoreFL = Label("BestScore", 2.5f, 0, null);
		menu.m_helpScreenPrefab = HelpScreen();
		GameObject loading = Make("LoadingScreen", 0, 0, -3, null, "Loading");
		loading.AddComponent<LoadingScreenController>();
		// The loading screen is built in the scene at z -3, then taken out by Engine.Prefab. It
		// gets no frames and is neither listed by Show nor hit by a raycast until a copy is
		// instantiated.
		menu.m_loadingScreenPrefab = Engine.Prefab(loading);
		menu.m_ratingScreenPrefab = RatingScreen();
		menu.m_adsBarController = Make("AdsBar", 0, -3.6f, 0, null, null).AddComponent<TGAdsBarController>();
		
		// Scene buttons stay at z 0, while overlay screens use -2 and -3. With the camera at z
		// -10, Physics.Raycast keeps the nearest box, so under the same point a help-screen button
		// at distance 8 wins over a menu button at distance 10.
		Button("PlayButton", 0, 1, 0, null);
		Button("HelpButton", 0, 0.2f, 0, null);
		Button("LeaderboardButton", 0, -0.6f, 0, null);
		Button("MoreFreeAppsButton", -1.5f, -2.5f, 0, null);
		Button("RateButton", 0, -2.5f, 0, null);
		Button("ShareButton", 1.5f, -2.5f, 0, null);
		Button("AdsBarButton", 0, -3.6f, 0, null);
	}
	
	static void BuildGamePlay()
	{
		BuildCommon();
		GameObject go = Make("GameController", 0, 0, 0, null, null);
		go.tag = "GameController";
		go.AddComponent<AudioSource>().clip = NewClip("Background");
		GameController game = go.AddComponent<GameController>();
		game.m_buttonAudioClip = NewClip("Button");
		game.m_playerHitOpponentAudioClip = NewClip("HitOpponent");
		game.m_playerScoresAudioClip = NewClip("Scores");
		game.m_playerDestroyAudioClip = NewClip("PlayerDestroy");
		game.m_createNewAudioClip = NewClip("CreateNew");
		game.m_gameOverAudioClip = NewClip("GameOver");
		game.m_highScoreAudioClip = NewClip("HighScore");
		
		// The player is built with its body and script, then taken out as a prefab, so the scene
		// starts with no player on the field.
		GameObject player = Body(Make("Player", 0, 0, 0, null, "Player"), "Player", 0.6f);
		player.AddComponent<Player>();
		game.m_playerPrefab = Engine.Prefab(player);
		game.m_opponentPlayerPrefabs = new GameObject[] { OpponentPrefab(1), OpponentPrefab(2) };
		game.m_scoreLabel = Label("Score", 3.75f, 0, null);
		// These limits sit 0.5 inside the field on every side: x runs from -2 to 2 against edges
		// at -2.5 and 2.5, and y from -3 to 2.5 against -3.5 and 3.
		game.m_minX = -2;
		game.m_maxX = 2;
		game.m_minY = -3;
		game.m_maxY = 2.5f;
		game.m_greenParticlePrefab = Engine.Prefab(Make("GreenParticle", 0, 0, 0, null, "GreenParticle"));
		game.m_gameOverPrefab = GameOverScreen();
		game.m_helpPrefab = HelpScreen();
		game.m_pauseScreenPrefab = PauseScreen();
		game.m_ratingScreenPrefab = RatingScreen();
		game.m_highScoreGO = Make("HighScore", 0, 2, 0, null, null);
		game.m_highScoreGO.AddComponent<Animation>();
		
		// the field inside the borders: x -2.5 to 2.5, y -3.5 to 3
		Border(0, 3.25f, 6, 0.5f);
		// Each wall is 0.5 thick and centred 0.25 beyond the field's edge; the top one at y 3.25
		// spans 3 to 3.5. The side walls are 8 high, spanning y -4 to 4, so the corners close.
		// Walls have no Rigidbody2D, so the physics never moves them or tests one wall against
		// another.
		Border(0, -3.75f, 6, 0.5f);
		Border(-2.75f, 0, 0.5f, 8);
		Border(2.75f, 0, 0.5f, 8);
		
		// hit by the 2D ray on press, so its box is a 2D one, above the field
		GameObject pause = Make("PauseButton", 2, 3.75f, 0, null, "PauseButton");
		// Its 1 by 0.5 box covers x 1.5 to 2.5 and y 3.5 to 4, just above the top wall.
		pause.tag = "Button";
		pause.AddComponent<ButtonState>();
		pause.AddComponent<Collider2D>().size = new Vector2(1, 0.5f);
	}
	
	static void BuildLeaderboard()
	{
		BuildCommon();
		LeaderboardController board = Make("Leaderboard", 0, 0, 0, null, null).AddComponent<LeaderboardController>();
		board.m_title = Text("Title", 0, 3.5f, "Top Ten");
		// Rows are 0.5 apart from y 2.8, so row 9 sits at y -1.7. m_names and m_scores are written
		// in place, so the component must already hold arrays of at least ten entries.
		for (int i = 0; i < 10; i++)
		{
			board.m_names[i] = Text("Name" + i, -1, 2.8f - 0.5f * i, null);
			board.m_scores[i] = Text("Score" + i, 1.5f, 2.8f - 0.5f * i, null);
		}
		board.m_ratingScreenPrefab = RatingScreen();
		board.m_buttonAudioClip = NewClip("Button");
		board.m_gameOverSoundAudioClip = NewClip("GameOver");
		
		Button("ReplayButton", -1.3f, -2.6f, 0, null);
		Button("MenuButton", 0, -2.6f, 0, null);
		Button("ShareButton", -1.5f, -3.4f, 0, null);
		Button("RateButton", 0, -3.4f, 0, null);
		Button("GlobalScoresButton", 1.5f, -3.4f, 0, null);
	}
	
	// In every scene: the camera and the ad service
	static void BuildCommon()
	{
		// The MainCamera tag lets Camera.main find it, and ScreenPointToRay starts its rays at
		// this z of -10.
		Make("Main Camera", 0, 0, -10, null, null).AddComponent<Camera>().gameObject.tag = "MainCamera";
		GameObject ads = Make("TGCustomAds", 0, 0, 0, null, null);
		ads.tag = "TGCustomAds";
		ads.AddComponent<TGCustomAds>().m_fullScreenAdsController = ads.AddComponent<FullScreenAdController>();
	}
	
	static GameObject HelpScreen()
	{
		GameObject help = Make("HelpScreen", 0, 0, -2, null, "Help");
		help.AddComponent<HelpScreenController>().m_buttonAudioClip = NewClip("Button");
		// The close button is a child of the help screen, so Engine.Prefab takes it out with its
		// parent and every Instantiate copies it too.
		Button("CloseButton", 1.8f, 3.4f, -2, help);
		return Engine.Prefab(help);
	}
	
	// Its script is not in the files: a blank placeholder
	static GameObject RatingScreen()
	{
		return Engine.Prefab(Make("RatingScreen", 0, 0, -3, null, "RatingScreen"));
	}
	
	static GameObject PauseScreen()
	{
		GameObject pause = Make("PauseScreen", 0, 0, -2, null, "Pause");
		PauseScreenController controller = pause.AddComponent<PauseScreenController>();
		controller.m_buttonAudioClip = NewClip("Button");
		Button("ContinueButton", 0, 1, -2, pause);
		Button("MenuButton", 0, 0, -2, pause);
		controller.m_soundButton = Button("SoundButton", 0, -1, -2, pause);
		// Index 0 has no sprite, so SetState(0) would clear the button's look; indexes 1 and 2
		// give SoundOff and SoundOn.
		controller.m_soundButton.GetComponent<ButtonState>().m_stateSprites = new Sprite[] { null, NewSprite("SoundOff"), NewSprite("SoundOn") };
		return Engine.Prefab(pause);
	}
	
	static GameObject GameOverScreen()
	{
		GameObject screen = Make("GameOverScreen", 0, 0, -2, null, "GameOver");
		GameOverController controller = screen.AddComponent<GameOverController>();
		controller.m_buttonAudioClip = NewClip("Button");
		controller.m_scoreFL = Label("GameOverScore", 1, -2, screen);
		controller.m_bestScoreFL = Label("GameOverBest", 0, -2, screen);
		Button("ReplayButton", -0.7f, -1.5f, -2, screen);
		Button("MenuButton", 0.7f, -1.5f, -2, screen);
		Button("ShareButton", -0.7f, -2.3f, -2, screen);
		Button("RateButton", 0.7f, -2.3f, -2, screen);
		return Engine.Prefab(screen);
	}
	
	static GameObject OpponentPrefab(int kind)
	{
		// Kind 1 gives the sprites RedOpponent1 and GreenOpponent1; the red one is read back from
		// the renderer that Make gave the object.
		GameObject go = Body(Make("Opponent", 0, 0, 0, null, "RedOpponent" + kind), "PlayerOpponent", 0.8f);
		Opponent opponent = go.AddComponent<Opponent>();
		opponent.m_redSprite = go.GetComponent<SpriteRenderer>().sprite;
		opponent.m_greenSprite = NewSprite("GreenOpponent" + kind);
		opponent.m_yawnAudioClip = NewClip("Yawn");
		return Engine.Prefab(go);
	}
	
	static GameObject Body(GameObject go, string tag, float size)
	{
		go.tag = tag;
		go.AddComponent<Rigidbody2D>();
		// A Rigidbody2D that isn't kinematic counts as moving, so this object is moved by its
		// velocity and tested against every other active 2D box.
		go.AddComponent<Collider2D>().size = new Vector2(size, size);
		go.renderer.size = new Vector2(size, size);
		return go;
	}
	
	static void Border(float x, float y, float width, float height)
	{
		GameObject border = Make("Border", x, y, 0, null, null);
		border.tag = "Border";
		border.AddComponent<Border>();
		border.AddComponent<Collider2D>().size = new Vector2(width, height);
	}
	
	static GameObject Button(string name, float x, float y, float z, GameObject parent)
	{
		GameObject button = Make(name, x, y, z, parent, name);
		button.tag = "Button";
		button.AddComponent<ButtonState>();
		// This is a plain Collider, not a Collider2D, so Physics2D.Raycast never hits it. Its
		// sprite takes the button's name, which is how Show lists it.
		button.AddComponent<Collider>().size = new Vector2(1.2f, 0.5f);
		return button;
	}
	
	// Digit renderers from the left; the label fills them from the right
	static TGFancyLabel Label(string name, float y, float z, GameObject parent)
	{
		TGFancyLabel label = Make(name, 0, y, z, parent, null).AddComponent<TGFancyLabel>();
		label.m_sprites = new Sprite[10];
		for (int i = 0; i < 10; i++)
			label.m_sprites[i] = NewSprite("" + i);
		label.m_renderers = new SpriteRenderer[4];
		// The digit sprites are named 0 to 9, indexed by digit. For i from 0 to 3, x runs -0.45,
		// -0.15, 0.15, 0.45 while the index runs 3, 2, 1, 0, so m_renderers[0] is the rightmost.
		// They have no sprite until one is set, so Show skips them.
		for (int i = 0; i < 4; i++)
			label.m_renderers[3 - i] = Make(name, 0.3f * i - 0.45f, y, z, label.gameObject, null).AddComponent<SpriteRenderer>();
		return label;
	}
	
	static TextMesh Text(string name, float x, float y, string text)
	{
		TextMesh mesh = Make(name, x, y, 0, null, null).AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}
	
	static GameObject Make(string name, float x, float y, float z, GameObject parent, string sprite)
	{
		// The constructor adds the object to Engine.m_objects, so it stays in the scene until
		// Engine.Prefab or a destroy takes it out.
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, y, z);
		// Setting the parent only links the transforms; the given position stays the object's
		// world position.
		if (parent != null)
			go.transform.parent = parent.transform;
		if (sprite != null)
			go.AddComponent<SpriteRenderer>().sprite = NewSprite(sprite);
		return go;
	}
	
	static Sprite NewSprite(string name)
	{
		return new Sprite { name = name };
	}
	
	static AudioClip NewClip(string name)
	{
		return new AudioClip { name = name };
	}
}
