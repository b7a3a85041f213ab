// Stand-in for the Unity engine's services (not Unity's code): time, the input and screen values the host sets,
// level loads, PlayerPrefs in a plain text file, sound as console lines, and WWW doing real HTTP through .NET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {

	public static class Time {
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public enum KeyCode { Return, C, Menu }

	/// <summary>What the player does this frame; the host sets it, the engine clears what lasts one frame.</summary>
	public static class Input {
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static float horizontal;
		public static bool mouseButton, mouseButtonUp;
		public static Vector3 mousePosition, acceleration;

		public static bool GetKeyDown(KeyCode key){ return keysDown.Contains(key); }
		public static bool anyKeyDown { get { return keysDown.Count > 0; } }
		public static float GetAxis(string axisName){ return axisName == "Horizontal" ? horizontal : 0; }
		public static bool GetMouseButton(int button){ return button == 0 && mouseButton; }
		public static bool GetMouseButtonUp(int button){ return button == 0 && mouseButtonUp; }
	}

	public static class Screen {
		public static int width = 800, height = 480;
		public static int sleepTimeout;
	}

	public static class Application {
		public static bool isEditor;

		// Takes effect at the end of the frame.
		public static void LoadLevel(string name){
			Engine.nextLevel = name;
		}
	}

	public static class Debug {
		public static void Log(object message){ Console.WriteLine(message); }
	}

	/// <summary>Kept as key=value lines in a plain text file, written at every change.</summary>
	public static class PlayerPrefs {
		private static string _path = "PlayerPrefs.txt";
		private static Dictionary<string, string> _prefs;

		public static string path { get { return _path; } set { _path = value; _prefs = null; } }

		private static Dictionary<string, string> prefs {
			get {
				if (_prefs == null){
					_prefs = File.Exists(_path) ? File.ReadAllLines(_path).Select(l => l.Split('=', 2)).Where(p => p.Length == 2)
						.ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
				}
				return _prefs;
			}
		}

		public static bool HasKey(string key){ return prefs.ContainsKey(key); }
		public static int GetInt(string key){ return HasKey(key) ? int.Parse(prefs[key]) : 0; }
		public static string GetString(string key){ return HasKey(key) ? prefs[key] : ""; }
		public static void SetInt(string key, int value){ SetString(key, value.ToString()); }

		public static void SetString(string key, string value){
			prefs[key] = value;
			File.WriteAllLines(_path, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public class AudioClip : Object {}

	/// <summary>The console is the speaker: a line for each clip played.</summary>
	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1;
		public bool isPlaying { get; private set; }

		void Awake(){
			if (playOnAwake && clip != null) Play();
		}

		public void Play(){
			isPlaying = true;
			Console.WriteLine("sound: " + (clip != null ? clip.name : gameObject.name));
		}

		public void Stop(){ isPlaying = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position){
			Console.WriteLine("sound: " + clip.name);
		}
	}

	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value){ fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i){ AddField(fieldName, i.ToString()); }
	}

	/// <summary>A GET, or a POST of the form; the game polls isDone each frame.</summary>
	public class WWW {
		private static readonly HttpClient client = new HttpClient();
		private readonly Task _request;
		private string _text = "", _error;

		public WWW(string url, WWWForm form = null){
			// Off the game's thread, so that waiting on it here cannot hold its own answer back.
			_request = Task.Run(() => send(url, form));
		}

		private async Task send(string url, WWWForm form){
			try {
				HttpResponseMessage response = form == null ? await client.GetAsync(url)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				_text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e){
				_error = e.Message;
			}
		}

		// A frame passes in real time while the answer is awaited.
		public bool isDone { get { return _request.Wait(1000 / 60); } }
		public string text { get { return _text; } }
		public string error { get { return _error; } }
	}
}
