// Stand-in for the Unity engine (host program; plain stand-in): values, time, input, application,
// PlayerPrefs, resources, assets, JsonUtility, Android calls and scene loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Time
	{
		public static float time => (float)Host.now;

		public static float deltaTime => Host.delta;

		public static int frameCount => Host.frameCount;
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Mathf
	{
		public static bool IsPowerOfTwo(int value) => (value & (value - 1)) == 0;

		public static int NextPowerOfTwo(int value)
		{
			value -= 1;
			value |= value >> 1;
			value |= value >> 2;
			value |= value >> 4;
			value |= value >> 8;
			value |= value >> 16;
			return value + 1;
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		/// <summary>Setter: host only (Unity's player settings).</summary>
		public static string version { get; set; } = "1.0";

		/// <summary>Setter: host only (Unity's player settings).</summary>
		public static string productName { get; set; } = "Phoenix";

		public static string persistentDataPath => Host.dataPath;

		public static NetworkReachability internetReachability => Host.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

		public static void OpenURL(string url) => Host.Report("[Application] open URL " + url);

		public static void Quit()
		{
			Host.Report("[Application] quit");
			Host.QuitRequested = true;
		}
	}

	/// <summary>
	/// Keys kept in PlayerPrefs.json under persistentDataPath, written on each change as on a device.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values = new Dictionary<string, string>();

		private static string FilePath => Path.Combine(Host.dataPath, "PlayerPrefs.json");

		internal static void Load()
		{
			values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
		}

		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(values));

		private static string Get(string key, char kind) => values.TryGetValue(key, out string v) && v[0] == kind ? v.Substring(1) : null;

		private static void Set(string key, char kind, string value)
		{
			values[key] = kind + value;
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));

		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

		public static void SetString(string key, string value) => Set(key, 's', value ?? string.Empty);

		public static bool HasKey(string key) => values.ContainsKey(key);
	}

	public static class Resources
	{
		/// <summary>
		/// A TextAsset from the file Resources/path.* under the program's folder; null when missing.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
			string file = Path.GetFileName(path);
			if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir))
			{
				return null;
			}
			foreach (string candidate in Directory.GetFiles(dir, file + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(candidate) == file)
				{
					return new TextAsset(File.ReadAllText(candidate)) { name = file } as T;
				}
			}
			return null;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) => this.text = text;

		public string text { get; private set; }
	}

	public enum TextureFormat
	{
		RGBA32 = 4
	}

	public class Texture2D : Object
	{
		private byte[] data;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			data = new byte[width * height * 4];
		}

		public int width { get; private set; }

		public int height { get; private set; }

		/// <summary>host only: how many times Apply uploaded the pixels.</summary>
		public int ApplyCount { get; private set; }

		public void LoadRawTextureData(byte[] rawData)
		{
			if (rawData.Length < width * height * 4)
			{
				throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
			}
			data = (byte[])rawData.Clone();
		}

		public byte[] GetRawTextureData() => data;

		public void Apply() => ApplyCount++;
	}

	public class Material : Object
	{
		/// <summary>host only (Unity builds a material from a shader): a material of that name.</summary>
		public Material(string name) => this.name = name;
	}

	public class AudioClip : Object
	{
	}

	public class Animator : Behaviour
	{
		/// <summary>host only: the state last passed to Play.</summary>
		public string PlayedState { get; private set; }

		public void Play(string stateName) => PlayedState = stateName;
	}

	public static class JsonUtility
	{
		private class LenientString : JsonConverter<string>
		{
			public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
			{
				switch (reader.TokenType)
				{
				case JsonTokenType.String:
					return reader.GetString();
				case JsonTokenType.Number:
				case JsonTokenType.True:
				case JsonTokenType.False:
					return Encoding.UTF8.GetString(reader.ValueSpan);
				default:
					reader.Skip();
					return null;
				}
			}

			public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) => writer.WriteStringValue(value);
		}

		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Converters = { new LenientString() } };

		/// <summary>
		/// Fills the public fields of a new T; like Unity, a number read into a string field keeps its text.
		/// </summary>
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	/// <summary>
	/// Answers the Android calls the exit button makes (currentActivity, moveTaskToBack, myPid,
	/// killProcess); any other call throws as an unknown Java member would.
	/// </summary>
	public class AndroidJavaObject
	{
		private readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		private object Run(string member, object[] args)
		{
			switch (className + "." + member)
			{
			case "com.unity3d.player.UnityPlayer.currentActivity":
				return new AndroidJavaObject("android.app.Activity");
			case "android.app.Activity.moveTaskToBack":
				Host.Report("[Android] moveTaskToBack");
				return true;
			case "android.os.Process.myPid":
				return Environment.ProcessId;
			case "android.os.Process.killProcess":
				Host.Report("[Android] killProcess " + args[0]);
				Host.QuitRequested |= (int)args[0] == Environment.ProcessId;
				return null;
			default:
				throw new NotSupportedException("AndroidJavaObject stand-in: no " + className + "." + member);
			}
		}

		public T GetStatic<T>(string fieldName) => (T)Run(fieldName, null);

		public T Call<T>(string methodName, params object[] args) => (T)Run(methodName, args);

		public T CallStatic<T>(string methodName, params object[] args) => (T)Run(methodName, args);

		public void CallStatic(string methodName, params object[] args) => Run(methodName, args);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>
		/// Loads at the end of the current frame through the host's builder (on the next Step when
		/// called between frames): every root object not kept by DontDestroyOnLoad is destroyed first.
		/// </summary>
		public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
	}
}
