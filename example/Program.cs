// Does the Unity player's part on the console: loads the Menu scene, reads one command a line,
// runs the frames that it takes, and writes what the game writes. See README.md for the commands.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "data");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Do(line))
				return;
		}
		// When input ends without quit, quit still runs so OnApplicationQuit reaches the objects.
		Do("quit");
	}
	
	// A new run, with its saved values in that folder
	public static void Start(string dataPath)
	{
		Application.persistentDataPath = dataPath;
		Scenes.Register();
		Engine.Start("Menu");
	}
	
	public static bool Do(string line)
	{
		string[] words = line.Trim().Split(' ');
		switch (words[0])
		{
			case "click":
				// The name comes from the whole line, so it may hold spaces; 6 skips "click ".
				GameObject go = GameObject.Find(line.Trim().Substring(6));
				if (go == null)
				{
					Console.WriteLine("Nothing named so on the screen");
					break;
				}
				// Press and release each get a frame of their own, since every frame clears the
				// mouse flags; one more frame follows.
				Mouse(go.transform.position, true, false);
				Mouse(go.transform.position, false, true);
				Engine.Frame();
				break;
			case "down":
				Mouse(Point(words), true, false);
				break;
			case "move":
				Mouse(Point(words), false, false);
				Engine.Frame();
				break;
			case "up":
				Mouse(Point(words), false, true);
				break;
			case "key":
				Input.m_keyDown = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
				Engine.Frame();
				break;
			case "type":
				if (TouchScreenKeyboard.m_open != null)
				{
					// Everything after "type", trimmed, becomes the keyboard's text and closes it.
					TouchScreenKeyboard.m_open.text = line.Trim().Substring(4).Trim();
					TouchScreenKeyboard.m_open.done = true;
					TouchScreenKeyboard.m_open = null;
				}
				Engine.Frame();
				break;
			case "wait":
				// Seconds become 0.02 s frames, rounded: wait 1.5 runs 75 frames.
				int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Engine.m_step);
				for (int i = 0; i < frames; i++)
					Engine.Frame();
				break;
			case "show":
				Show();
				break;
			case "quit":
				Engine.Quit();
				return false;
			default:
				Console.WriteLine("Commands: click NAME, down X Y, move X Y, up X Y, key NAME, type TEXT, wait SECONDS, show, quit");
				break;
		}
		return true;
	}
	
	static Vector3 Point(string[] words)
	{
		// Invariant culture, so the decimal mark is a dot whatever the system's locale.
		return new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
	}
	
	static void Mouse(Vector3 position, bool bDown, bool bUp)
	{
		Input.mousePosition = position;
		Input.m_bMouseDown = bDown;
		Input.m_bMouseUp = bUp;
		Engine.Frame();
	}
	
	// The scene's name, then each visible object: name, position, and its sprite's name or its text
	static void Show()
	{
		Console.WriteLine("Scene: " + Application.loadedLevelName);
		foreach (GameObject go in Engine.m_objects)
		{
			Renderer renderer = go.renderer;
			string shown = renderer is TextMesh ? ((TextMesh)renderer).text : null;
			if (renderer is SpriteRenderer && ((SpriteRenderer)renderer).sprite != null)
				shown = ((SpriteRenderer)renderer).sprite.name;
			if (go.activeInHierarchy && renderer != null && renderer.enabled && shown != null)
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1:0.##},{2:0.##} {3}", go.name, go.transform.position.x, go.transform.position.y, shown));
		}
	}
}
