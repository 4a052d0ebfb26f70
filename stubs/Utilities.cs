// Stand-in for the platform's services (share sheet, store pages, games leaderboard, plus-one
// button, session analytics): each call writes one line saying what was asked.
using UnityEngine;

public static class Utilities
{
	public static void Share(string text) { Debug.Log("Utilities.Share: " + text); }
	public static void GotoRating() { Debug.Log("Utilities.GotoRating"); }
	public static void ShowMoreApps() { Debug.Log("Utilities.ShowMoreApps"); }
	public static void ShowLeaderBoard(int index) { Debug.Log("Utilities.ShowLeaderBoard: " + index); }
	public static void EnablePlusOneButton(params object[] args) { Debug.Log("Utilities.EnablePlusOneButton: " + string.Join(", ", args)); }
	public static void EndSessionLog() { Debug.Log("Utilities.EndSessionLog"); }
}
