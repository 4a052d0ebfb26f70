// Each job of the game played as a player would, through the example's scenes and commands,
// then the rules that the jobs rest on. Each test starts a new run with its own saved values.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	/// <summary>
	/// A new GUID gives each test instance a folder that no other test uses. Tests that call
	/// Program.Start again pass the same path, so values saved earlier in that test are found
	/// again, which SoundChoiceLastsIntoTheNextStart depends on.
	/// </summary>
	private string			m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
	/// <summary>
	/// Collects everything written to the console. Do clears it before each batch, so each result
	/// holds only that batch's lines.
	/// </summary>
	private StringWriter	m_output = new StringWriter();
	
	public GameTests()
	{
		// Console.SetOut is process-wide, so parallel tests would mix their lines; the assembly
		// attribute above keeps the tests sequential.
		Console.SetOut(m_output);
		// Fixing the seed makes UnityEngine.Random give the same sequence in every test, so the
		// counts and timings asserted below repeat from run to run.
		UnityEngine.Random.seed = 1;
		Program.Start(m_dataPath);
	}
	
	// Runs the commands and returns what the game wrote meanwhile
	string Do(params string[] commands)
	{
		// Clearing first drops anything printed before this call, including output from
		// Program.Start and from earlier Do calls.
		m_output.GetStringBuilder().Clear();
		foreach (string command in commands)
			Program.Do(command);
		return m_output.ToString();
	}
	
	// What the screen shows under that name: a label's digits, or a row's text
	string Shown(string name)
	{
		// The "show" output is read one line at a time, and only lines starting with the name and
		// a space are kept. Split with a limit of 3 keeps the rest of a line whole, so a row
		// reading "Your Name" keeps its space. Matches are joined together, and no match gives "",
		// which tests use to check that a screen is hidden.
		return string.Concat(Do("show").Split('\n').Where(line => line.StartsWith(name + " ")).Select(line => line.Split(' ', 3)[2]));
	}
	
	// Menu, PlayButton, the Help screen's CloseButton: the game has just started
	void Play()
	{
		// The 0.3 s wait covers loading, which still shows at 0.1 s and reaches GamePlay by 0.3 s.
		// After CloseButton the opponents stay kinematic at 0.9 s and move at 1.1 s, so 1.1 s is
		// the shortest wait that resumes play.
		Do("click PlayButton", "wait 0.3", "click CloseButton", "wait 1.1");
	}
	
	// The player dragged beyond the right border, where no opponent reaches it
	void Park()
	{
		// The drag must start at the origin to grab the player. At x = 4 the scoring continues in
		// later tests, while moving back to 2.4 ends the game.
		Do("down 0 0", "move 4 0", "up 4 0");
	}
	
	// The player dragged from the middle into the right border, and the Game Over screen up
	void EndGame()
	{
		// Reaching x = 2.4 touches the border. The Game Over screen is still hidden 0.1 s after
		// the touch and is up about a second later, hence the 1.1 s wait.
		Do("down 0 0", "move 2.4 0", "up 2.4 0", "wait 1.1");
	}
	
	GameObject[] Opponents()
	{
		// Tests treat index 0 as the first opponent and index 1 as the newest one.
		return GameObject.FindGameObjectsWithTag("PlayerOpponent");
	}
	
	[Fact]
	public void MenuShowsTheBestScore()
	{
		// 37.6 is shown as "37": the fraction is dropped, not rounded.
		Prefs.SetFloat("HighScore", 37.6f);
		Do("wait 0.1");
		Assert.Equal("37", Shown("BestScore"));
	}
	
	[Fact]
	public void PlayShowsLoadingThenTheHelpScreenAndWaits()
	{
		Do("click PlayButton", "wait 0.1");
		Assert.Equal("Loading", Shown("LoadingScreen"));
		Do("wait 0.2");
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Do("wait 3");
		Assert.Equal("Help", Shown("HelpScreen"));
		// Even after 3.3 s the help screen stays up and the opponent is still kinematic, so play
		// waits for the player.
		Assert.True(Opponents()[0].rigidbody2D.isKinematic);
	}
	
	[Fact]
	public void HelpScreenClosesAndResumesWhatIsBelow()
	{
		Do("click PlayButton", "wait 0.3", "click CloseButton", "wait 0.9");
		Assert.True(Opponents()[0].rigidbody2D.isKinematic);
		Do("wait 0.2");
		Assert.Equal("", Shown("HelpScreen"));
		Assert.False(Opponents()[0].rigidbody2D.isKinematic);
		
		Program.Start(m_dataPath);
		Do("click HelpButton");
		// The help screen opened from the menu blocks the RateButton beneath it. Escape closes the
		// help screen, and the RateButton then works.
		Assert.DoesNotContain("Utilities.GotoRating", Do("click RateButton"));
		Do("key Escape");
		Assert.Contains("Utilities.GotoRating", Do("click RateButton"));
	}
	
	[Fact]
	public void PlayingScoresSecondsAndBringsOpponentsThatTurnClean()
	{
		Play();
		Park();
		// Right after parking, the second opponent is still smaller than 0.1. Four seconds later a
		// third opponent appears and the second has grown to 1, checked to one decimal place.
		Assert.Equal(2, Opponents().Length);
		Assert.True(Opponents()[1].transform.localScale.x < 0.1f);
		Do("wait 4");
		Assert.Equal(3, Opponents().Length);
		Assert.Equal(1, Opponents()[1].transform.localScale.x, 1);
		Assert.Contains("Yawn", Do("wait 3"));
		// Seven seconds of waiting after parking gives a score of 7, one point per second.
		Assert.Equal("7", Shown("Score"));
		Assert.StartsWith("Green", Opponents()[0].GetComponent<SpriteRenderer>().sprite.name);
		Assert.StartsWith("Red", Opponents()[1].GetComponent<SpriteRenderer>().sprite.name);
	}
	
	[Fact]
	public void DraggedPlayerFollowsThePointer()
	{
		Play();
		Do("down 0 0", "move 1 1.5");
		Vector3 position = GameObject.FindGameObjectWithTag("Player").transform.position;
		Assert.Equal(new[] { 1, 1.5f }, new[] { position.x, position.y });
	}
	
	[Fact]
	public void TouchingACleanOpponentScoresTenAndRemovesIt()
	{
		Play();
		GameObject first = Opponents()[0];
		// SetClean is called directly, so the test does not depend on timing. Moving the player
		// onto the opponent's position makes them touch.
		first.GetComponent<Opponent>().SetClean();
		Do("down 0 0");
		string output = Do(string.Format(CultureInfo.InvariantCulture, "move {0} {1}", first.transform.position.x, first.transform.position.y));
		Assert.Contains("PlayClipAtPoint: Scores", output);
		// Uses the implicit bool conversion of UnityEngine objects, which is false once the object
		// is destroyed.
		Assert.False(first);
		Assert.Equal("GreenParticle", Shown("GreenParticle"));
		Do("wait 1");
		// 11 is 10 for the clean opponent plus 1 for the second waited.
		Assert.Equal("11", Shown("Score"));
	}
	
	[Theory]
	[InlineData(0, "2")]
	[InlineData(50, "50")]
	public void TouchingTheBorderEndsTheGameAndKeepsTheBestScore(float highScore, string best)
	{
		// With a best of 0 the new score of 2 replaces it; with 50 the old best stays.
		Prefs.SetFloat("HighScore", highScore);
		Play();
		Park();
		string output = Do("wait 2", "down 4 0", "move 2.4 0", "wait 0.1");
		Assert.Contains("Border::Player", output);
		Assert.Null(GameObject.FindGameObjectWithTag("Player"));
		Assert.Equal("", Shown("GameOverScreen"));
		Do("wait 1");
		Assert.Equal(2, (int)Prefs.GetFloat("CurrentScore", 0));
		Assert.Equal(float.Parse(best), Prefs.GetFloat("HighScore", 0), 0);
		Assert.Equal("2", Shown("GameOverScore"));
		Assert.Equal(best, Shown("GameOverBest"));
	}
	
	[Theory]
	[InlineData(0.3f, "")]
	[InlineData(0.31f, "GameOver")]
	public void ADirtyOpponentEndsTheGameOnlyOnceGrownPast03(float scale, string screen)
	{
		Play();
		Park();
		GameObject opponent = Opponents()[0];
		// A scale of 0.3 leaves play going and 0.31 ends it, so the limit is strictly above 0.3.
		// Calling the controller directly skips physics, so only the scale decides.
		opponent.transform.localScale = new Vector3(scale, scale, scale);
		GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().PlayerCollidedWithOpponent(true, opponent);
		Do("wait 1.1");
		Assert.Equal(screen, Shown("GameOverScreen"));
	}
	
	[Fact]
	public void PassingTheOldHighScorePlaysTheAnimationOnce()
	{
		Prefs.SetFloat("HighScore", 2);
		Play();
		Park();
		// With an old best of 2, the animation has not played 1.7 s after parking. During the next
		// 4 s it plays exactly once.
		Assert.DoesNotContain("Animation.Play", Do("wait 1.7"));
		Assert.Single(Do("wait 4").Split('\n'), line => line == "Animation.Play: HighScore");
	}
	
	[Fact]
	public void PauseScreenTurnsSoundOffResumesAndGoesToTheMenu()
	{
		Play();
		Park();
		Do("click PauseButton");
		Assert.Equal("SoundOn", Shown("SoundButton"));
		Assert.Contains("AudioSource.Stop: Background", Do("click SoundButton"));
		Assert.Equal("SoundOff", Shown("SoundButton"));
		// Escape resumes play just as ContinueButton does; the score keeps counting, one point per
		// second of play.
		Do("key Escape", "wait 1");
		Assert.Equal("", Shown("PauseScreen"));
		Assert.Equal("1", Shown("Score"));
		Do("click PauseButton", "click ContinueButton", "wait 1");
		Assert.Equal("2", Shown("Score"));
		Do("click PauseButton", "click MenuButton");
		Assert.Equal("Menu", Application.loadedLevelName);
	}
	
	[Fact]
	public void SoundChoiceLastsIntoTheNextStart()
	{
		Play();
		Park();
		Do("click PauseButton", "click SoundButton");
		Program.Start(m_dataPath);
		Play();
		Do("click PauseButton");
		Assert.Equal("SoundOff", Shown("SoundButton"));
		// With sound off, the button click plays no clip.
		Assert.DoesNotContain("PlayClipAtPoint: Button", Do("click ContinueButton"));
	}
	
	[Fact]
	public void BackKeyPausesUnderTheRatingScreen()
	{
		Do("key Escape");
		// With the rating screen up, the menu's RateButton does nothing.
		Assert.Equal("RatingScreen", Shown("RatingScreen"));
		Assert.DoesNotContain("Utilities.GotoRating", Do("click RateButton"));
		
		Program.Start(m_dataPath);
		Do("click LeaderboardButton", "wait 1.5", "key Menu");
		Assert.Equal("RatingScreen", Shown("RatingScreen"));
		// The Menu key on the leaderboard also brings up the rating screen, and the rows and title
		// are no longer shown.
		Assert.Equal("", Shown("Name0") + Shown("Title"));
	}
	
	[Fact]
	public void GameOverScreenSharesRatesReplaysAndGoesToTheMenu()
	{
		Play();
		EndGame();
		Assert.Contains("Utilities.Share: Playing Action game", Do("click ShareButton"));
		Assert.Contains("Utilities.GotoRating", Do("click RateButton"));
		// Replay shows an interstitial, reloads GamePlay and skips the help screen.
		Assert.Contains("TGCustomAds.ShowInterstitial", Do("click ReplayButton"));
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.Equal("", Shown("GameOverScreen") + Shown("HelpScreen"));
		EndGame();
		Do("key Escape");
		Assert.Equal("", Shown("GameOverScreen"));
		EndGame();
		Do("click MenuButton");
		Assert.Equal("Menu", Application.loadedLevelName);
	}
	
	[Fact]
	public void LeaderboardShowsTenRowsOneByOne()
	{
		// With ShowReplay set, the leaderboard places MenuButton at x = 2.5 and ReplayButton at x
		// = 10.
		Prefs.SetInt("ShowReplay", 1);
		Do("click LeaderboardButton", "wait 0.1");
		// The rows appear one at a time: at 0.1 s only row 0 is filled, and by 1.3 s row 9 shows
		// its default score of 0.
		Assert.Equal("Your Name", Shown("Name0"));
		Assert.Equal("", Shown("Name1"));
		Do("wait 1.2");
		Assert.Equal("0", Shown("Score9"));
		Assert.Equal(2.5f, GameObject.Find("MenuButton").transform.position.x);
		Assert.Equal(10, GameObject.Find("ReplayButton").transform.position.x);
	}
	
	[Fact]
	public void LastGamesScoreEntersTheLeaderboardOnceWithTheTypedName()
	{
		Prefs.SetFloat("CurrentScore", 37.52f);
		// 37.52 is shown as 37, and the keyboard opens so the player can type a name. Typing
		// changes the alpha of row 0.
		Assert.Contains("TouchScreenKeyboard.Open", Do("click LeaderboardButton", "wait 1.5"));
		Assert.Equal("37", Shown("Score0"));
		float alpha = GameObject.Find("Name0").renderer.material.color.a;
		Do("type Ann");
		Assert.NotEqual(alpha, GameObject.Find("Name0").renderer.material.color.a);
		Assert.Equal("Ann", Shown("Name0"));
		// Coming back does not open the keyboard again, so the score entered only once.
		Assert.DoesNotContain("TouchScreenKeyboard.Open", Do("click MenuButton", "click LeaderboardButton", "wait 1.5"));
		Assert.Equal("Ann", Shown("Name0"));
		Assert.Equal("0", Shown("Score1"));
	}
	
	[Fact]
	public void NewScoreGoesAboveTheFirstLowerRowAndTenRowsStay()
	{
		// The saved scores run 100, 90, … 10 in rows 0 to 9.
		for (int i = 0; i < 10; i++)
		{
			Prefs.SetString("TGHighScore" + i + "Name", "P" + i);
			Prefs.SetInt("TGHighScore" + i + "Score", 100 - 10 * i);
		}
		Prefs.SetFloat("CurrentScore", 60);
		Do("click LeaderboardButton", "wait 1.5");
		Assert.Equal("P4", Shown("Name4"));
		// 60 equals row 4's score, so it goes above the first strictly lower row, at index 5. The
		// old 10 drops off, leaving 20 in row 9.
		Assert.Equal("60", Shown("Score5"));
		Assert.Equal("P5", Shown("Name6"));
		Assert.Equal(20, Prefs.GetInt("TGHighScore9Score"));
	}
	
	[Fact]
	public void LeaderboardButtonsShareRateShowGlobalScoresAndGoToTheMenu()
	{
		Prefs.SetInt("TGHighScore0Score", 42);
		Do("click LeaderboardButton");
		// The shared text uses the score saved in row 0.
		Assert.Contains("Utilities.Share: I Scored :42 points", Do("click ShareButton"));
		Assert.Contains("Utilities.GotoRating", Do("click RateButton"));
		Assert.Contains("Utilities.ShowLeaderBoard: 0", Do("click GlobalScoresButton"));
		Assert.Contains("TGCustomAds.ShowInterstitial", Do("click MenuButton"));
		Assert.Equal("Menu", Application.loadedLevelName);
	}
	
	[Fact]
	public void MenuButtonsReachThePlatformAndTheAdsBar()
	{
		string start = Do("wait 0.5");
		Assert.Contains("Utilities.EnablePlusOneButton", start);
		// Within 0.5 s of start, the plus-one button is enabled and exactly one interstitial is
		// shown.
		Assert.Single(start.Split('\n'), line => line == "TGCustomAds.ShowInterstitial");
		Assert.Contains("Utilities.ShowMoreApps", Do("click MoreFreeAppsButton"));
		Assert.Contains("Utilities.GotoRating", Do("click RateButton"));
		Assert.Contains("Utilities.Share: Playing awesome game", Do("click ShareButton"));
		Assert.Contains("TGAdsBarController.TappedOnButton: AdsBarButton", Do("click AdsBarButton"));
	}
	
	[Fact]
	public void AButtonActsOnlyWhenReleasedOverItselfAfterAPress()
	{
		// A press at (0, -2.5) released 1.5 to the right, then a second release with no press,
		// makes neither button act.
		string output = Do("down 0 -2.5", "up 1.5 -2.5", "up 0 -2.5");
		Assert.DoesNotContain("Utilities.GotoRating", output);
		Assert.DoesNotContain("Utilities.Share", output);
	}
	
	[Fact]
	public void QuitEndsTheSessionLog()
	{
		Do("click PlayButton", "wait 0.3");
		// Quitting once the GamePlay scene is loaded ends the session log.
		Assert.Contains("Utilities.EndSessionLog", Do("quit"));
	}
	
	[Fact]
	public void BorderLogsWhatHitsIt()
	{
		Play();
		Park();
		// Within one second of parking, an opponent reaches the border, which logs that opponent's
		// tag.
		Assert.Contains("Border::PlayerOpponent", Do("wait 1"));
	}
}
