using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace MyClasses
{
	/// <summary>
	/// English texts from the Resources file Localization/English (a JSON object, key to text),
	/// read once.
	/// </summary>
	public static class MyLocalizationManager
	{
		private const string resourcePath = "Localization/English";

		private static Dictionary<string, object> texts;

		/// <summary>
		/// The text of key, or the key itself when the file has no such key.
		/// </summary>
		public static string LoadKey(string key)
		{
			if (texts == null)
			{
				TextAsset asset = Resources.Load<TextAsset>(resourcePath);
				texts = ((asset != null) ? (Json.Deserialize(asset.text) as Dictionary<string, object>) : null) ?? new Dictionary<string, object>();
			}
			object text;
			if (key != null && texts.TryGetValue(key, out text) && text != null)
			{
				return text.ToString();
			}
			PhoenixDebug.LogWarning("MISSING LOCALIZATION KEY: " + key, string.Empty);
			return key;
		}
	}
}
