// Stand-in for the Unity player loop, Time, Input, Screen and Application. The host program calls
// Host.Frame for each frame and sets the input for it; the clock is simulated, nothing sleeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public bool keepsWhenInactive;
			public int frame;
		}

		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<Routine> routines = new List<Routine> ();
		static Dictionary<Type, MethodInfo[]> methods = new Dictionary<Type, MethodInfo[]> ();
		static bool playing;
		internal static bool drawing;

		// A new scene: every object and running routine of the last one is dropped.
		public static void Reset ()
		{
			objects.Clear ();
			routines.Clear ();
			playing = false;
			Time.time = Time.deltaTime = 0;
			Time.timeScale = 1;
			Time.frameCount = 0;
			Input.Clear ();
			Application.quit = false;
			Social.Active = null;
		}

		// Runs one frame: Awake for a scene not yet started, Start before a component's first Update,
		// Update, then coroutines and Invoke calls that are due, then those waiting for the frame's end.
		// The frame's input is cleared after it.
		public static void Frame (float seconds)
		{
			if (!playing) {
				playing = true;
				foreach (GameObject go in objects.ToArray ()) Wake (go);
			}
			Time.frameCount++;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			List<MonoBehaviour> live = new List<MonoBehaviour> ();
			foreach (GameObject go in objects.ToArray ()) {
				if (go.activeInHierarchy) foreach (Component c in go.components) if (c is MonoBehaviour) live.Add ((MonoBehaviour)c);
			}
			foreach (MonoBehaviour b in live) {
				if (Runs (b) && !b.started) {
					b.started = true;
					Call (b, "Start", null);
				}
			}
			foreach (MonoBehaviour b in live) if (Runs (b)) Call (b, "Update", null);
			foreach (Routine r in routines.ToArray ()) {
				if (!r.owner || (!r.keepsWhenInactive && !r.owner.gameObject.activeInHierarchy)) routines.Remove (r);
				else if (r.frame < Time.frameCount && Due (r.body.Current)) Step (r);
			}
			// The frame counts as drawn now: routines waiting for its end resume, and ReadPixels can read it.
			drawing = true;
			foreach (Routine r in routines.ToArray ()) if (r.body.Current is WaitForEndOfFrame) Step (r);
			drawing = false;
			Input.Clear ();
		}

		// Sends a message to every active object, as Unity does with OnApplicationPause and the like.
		public static void Send (string message, object value = null)
		{
			foreach (GameObject go in objects.ToArray ()) if (go.activeInHierarchy) go.SendMessage (message, value);
		}

		static bool Runs (MonoBehaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy; }

		static bool Due (object wait)
		{
			if (wait is WaitForSeconds) return Time.time + 0.0001f >= ((WaitForSeconds)wait).until;
			if (wait is WWW) return ((WWW)wait).isDone;
			if (wait is WaitForEndOfFrame) return false;
			return true;
		}

		internal static void Start (MonoBehaviour owner, IEnumerator body, bool keepsWhenInactive)
		{
			Routine r = new Routine { owner = owner, body = body, keepsWhenInactive = keepsWhenInactive };
			routines.Add (r);
			Step (r);
		}

		static void Step (Routine r)
		{
			r.frame = Time.frameCount;
			if (!r.body.MoveNext ()) routines.Remove (r);
		}

		internal static void Wake (GameObject go)
		{
			if (!playing || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray ()) {
				if (c is MonoBehaviour && !c.awoken) {
					c.awoken = true;
					Call (c, "Awake", null);
				}
			}
			foreach (Transform child in go.transform.children.ToArray ()) Wake (child.gameObject);
		}

		// Calls a method by name, private ones too; with several overloads the one that fits the value wins.
		internal static void Call (Component c, string method, object value)
		{
			if (!c) return;
			MethodInfo[] all;
			if (!methods.TryGetValue (c.GetType (), out all)) {
				all = c.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				methods [c.GetType ()] = all;
			}
			MethodInfo found = null;
			foreach (MethodInfo m in all) {
				int count = m.GetParameters ().Length;
				if (m.Name == method && count <= 1 && (found == null || count == (value == null ? 0 : 1))) found = m;
			}
			if (found != null) found.Invoke (c, BindingFlags.DoNotWrapExceptions, null, found.GetParameters ().Length == 0 ? null : new object[] { value }, null);
		}
	}

	public class WaitForSeconds
	{
		internal float until;
		public WaitForSeconds (float seconds) { until = Time.time + seconds; }
	}

	public class WaitForEndOfFrame { }

	public static class Time
	{
		public static float time, deltaTime, timeScale = 1;
		public static int frameCount;
	}

	public enum KeyCode { Escape, UpArrow, DownArrow, LeftArrow, RightArrow }
	public enum TouchPhase { Began, Moved, Ended }
	public enum RuntimePlatform { LinuxPlayer, AndroidPlayer, IPhonePlayer }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// Set by the host for one frame.
	public static class Input
	{
		public static List<KeyCode> keysDown = new List<KeyCode> ();
		public static bool mouseDown;
		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];

		public static bool GetKeyDown (KeyCode key) { return keysDown.Contains (key); }
		public static bool GetMouseButtonDown (int button) { return button == 0 && mouseDown; }
		public static int touchCount { get { return touches.Length; } }

		internal static void Clear ()
		{
			keysDown.Clear ();
			mouseDown = false;
			touches = new Touch[0];
		}
	}

	public static class Screen
	{
		public static int width = 640, height = 960;
		public static float dpi = 326;
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate;
		// Set once Quit has run: the host ends the program.
		public static bool quit;

		public static void Quit ()
		{
			Host.Send ("OnApplicationQuit");
			quit = true;
		}
	}
}
