using UnityEngine;

public class TGUnityUtilities
{
	// A random whole number from min to max, both included
	public static int RandomNumber(int min, int max)
	{
		// The int Range leaves out its max, hence +1: (1, 6) gives 1 to 6.
		return Random.Range(min, max + 1);
	}
}
