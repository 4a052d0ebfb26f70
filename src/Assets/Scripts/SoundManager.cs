/// <summary>
/// Keeps sound on or off in the saved integer SoundEnabled: a missing key means on and any value
/// but 1 means off. Setting it flushes at once.
/// </summary>
public class SoundManager
{
	public static bool IsSoundEnabled()
	{
		return PreviewLabs.PlayerPrefs.GetInt("SoundEnabled", 1) == 1;
	}
	
	public static void SetSoundEnabled(bool bEnabled)
	{
		PreviewLabs.PlayerPrefs.SetInt("SoundEnabled", bEnabled ? 1 : 0);
		PreviewLabs.PlayerPrefs.Flush();
	}
}
