// Stand-in for the PreviewLabs.PlayerPrefs plug-in (saved values): the values are kept as text and
// Flush writes them all to PlayerPrefs.txt in Application.persistentDataPath, read back on the next start.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string>	m_values;
		
		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		
		private static Dictionary<string, string> Values
		{
			get
			{
				if (m_values == null)
				{
					m_values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] parts = line.Split('\t');
							m_values[parts[0]] = parts[1];
						}
					}
				}
				return m_values;
			}
		}
		
		public static string GetString(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : null;
		}
		
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string value = GetString(key);
			return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
		}
		
		public static float GetFloat(string key, float defaultValue)
		{
			string value = GetString(key);
			return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
		}
		
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
		
		public static void Flush()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values)
				lines.Add(pair.Key + "\t" + pair.Value);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, lines);
		}
	}
}
