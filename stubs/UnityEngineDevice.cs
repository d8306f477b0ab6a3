// Stand-in for the Unity engine's device and platform side (namespace UnityEngine): screen, input, gyroscope,
// camera device, PlayerPrefs kept in a file, Resources from src/Resources, WWW over real HTTP, and Social,
// the sign-in and leaderboard service. Only what src/ and stubs/Player.cs call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine {

	public enum ScreenOrientation { LandscapeLeft }
	public enum RuntimePlatform { Android, IPhonePlayer }
	public enum TouchPhase { Began, Moved, Ended }

	public static class Screen {
		public static int width = 1334;
		public static int height = 750;
		public static float dpi = 326;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo {
		public static bool supportsGyroscope = true;
		public static bool supportsVibration = true;
		public static string deviceUniqueIdentifier = Environment.MachineName;
	}

	public static class Application {
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool isEditor = false;
		public static void OpenURL (string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class Debug {
		public static bool isDebugBuild = false;
	}

	public static class Handheld {
		public static void Vibrate () { Console.WriteLine("Vibrate"); }
	}

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	public class Gyroscope {
		public Quaternion attitude = Quaternion.identity;
	}

	// The touches of this frame and the gyroscope's attitude, both set by the host.
	public static class Input {
		public static Touch[] touches = new Touch[0];
		public static Gyroscope gyro = new Gyroscope();
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch (int index) { return touches[index]; }
	}

	public struct WebCamDevice {
		public string name;
	}

	// One stand-in camera device whose every pixel is FrameColor.
	public class WebCamTexture : Texture {
		public static WebCamDevice[] devices = { new WebCamDevice { name = "Stand-in camera" } };
		public static Color FrameColor = new Color(0.5f, 0.5f, 0.5f);
		public int width, height;
		public bool isPlaying;
		public WebCamTexture (string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) {
			name = deviceName;
			width = requestedWidth;
			height = requestedHeight;
		}
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
		public Color[] GetPixels (int x, int y, int blockWidth, int blockHeight) {
			return Enumerable.Repeat(FrameColor, blockWidth * blockHeight).ToArray();
		}
	}

	// Kept in the file that PLAYERPREFS names, else PlayerPrefs.txt in the working folder.
	public static class PlayerPrefs {
		static Dictionary<string, string> Values;
		static string Path { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt"; } }
		static Dictionary<string, string> Loaded {
			get {
				if (Values == null) Values = File.Exists(Path)
					? File.ReadAllLines(Path).Select(Line => Line.Split('\t')).ToDictionary(Pair => Pair[0], Pair => Pair[1])
					: new Dictionary<string, string>();
				return Values;
			}
		}
		public static string GetString (string key) { string Value; return Loaded.TryGetValue(key, out Value) ? Value : string.Empty; }
		public static void SetString (string key, string value) { Loaded[key] = value; }
		public static void DeleteAll () { Values = new Dictionary<string, string>(); }
		public static void Save () { File.WriteAllLines(Path, Loaded.Select(Pair => Pair.Key + "\t" + Pair.Value)); }
	}

	public class TextAsset : Object {
		public string text;
	}

	// A data file of src/Resources as a TextAsset; anything else is missing art, a blank texture.
	public static class Resources {
		public static Object Load (string path) {
			var File = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (System.IO.File.Exists(File)) return new TextAsset { name = path, text = System.IO.File.ReadAllText(File) };
			return new Texture2D { name = path };
		}
	}

	public class WWWForm {
		internal List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
		public void AddField (string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField (string fieldName, int value) { AddField(fieldName, value.ToString()); }
	}

	// A real HTTP request, made at once; the stand-in network hands its reply on a second of game time later.
	public class WWW {
		static HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		internal float DoneAt = Time.time + 1;
		public string text = string.Empty;
		public string error;
		public bool isDone { get { return Time.time >= DoneAt; } }

		public WWW (string url) : this(url, null) {}
		public WWW (string url, WWWForm form) {
			try {
				var Reply = form == null ? Client.GetAsync(url).Result : Client.PostAsync(url, new FormUrlEncodedContent(form.Fields)).Result;
				text = Reply.Content.ReadAsStringAsync().Result;
				if (!Reply.IsSuccessStatusCode) error = (int)Reply.StatusCode + " " + Reply.ReasonPhrase;
			} catch (Exception Failure) {
				error = Failure.GetBaseException().Message;
			}
		}
	}

	public class LocalUser {
		public string userName = string.Empty;
		public bool authenticated;
		internal Dictionary<string, long> Boards = new Dictionary<string, long>();
		public void Authenticate (Action<bool> callback) {
			userName = Environment.UserName;
			authenticated = true;
			callback(true);
		}
	}

	// The sign-in and leaderboard service: signs in the machine's user and keeps each board's best.
	public static class Social {
		public static LocalUser localUser = new LocalUser();
		public static void ReportScore (long score, string board, Action<bool> callback) {
			long Best;
			if (!localUser.Boards.TryGetValue(board, out Best) || score > Best) localUser.Boards[board] = score;
			callback(true);
		}
		public static void ReportProgress (string achievementID, double progress, Action<bool> callback) { callback(true); }
		public static void ShowLeaderboardUI () {
			foreach (var Board in localUser.Boards) Console.WriteLine("Leaderboard " + Board.Key + ": " + Board.Value);
		}
	}
}
