// Stand-in for the Unity engine's player loop and its static services (time, input, logging,
// saved preferences, random numbers, the application). A host builds a scene in code, feeds
// Input and calls Engine.Frame once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static int frameCount;

		/// <summary>Set once Application.Quit has run; the host's loop ends.</summary>
		public static bool Quitting { get; internal set; }

		/// <summary>
		/// One frame of the given seconds of game time: due Starts, FixedUpdate, Update, coroutines,
		/// LateUpdate, OnGUI, then due destroys.
		/// </summary>
		public static void Frame(float seconds)
		{
			frameCount++;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach(MonoBehaviour b in Live()) {
				if(!b.started && Live(b)) {
					b.started = true;
					Call(b, "Start");
				}
			}
			Phase("FixedUpdate");
			Phase("Update");
			foreach(MonoBehaviour b in Live())
				foreach(Coroutine c in b.routines.ToArray())
					if(c.Due && Live(b))
						c.Step();
			Phase("LateUpdate");
			Phase("OnGUI");
			foreach(KeyValuePair<Object, float> d in doomed.ToArray()) {
				if(d.Value <= Time.time) {
					doomed.Remove(d);
					DestroyNow(d.Key);
				}
			}
			Input.EndFrame();
		}

		/// <summary>Calls the method, where a behaviour has it, on every live behaviour of an active object.</summary>
		public static void Broadcast(string methodName, object value = null)
		{
			foreach(MonoBehaviour b in Live())
				if(Live(b))
					Call(b, methodName, value);
		}

		private static void Phase(string methodName)
		{
			foreach(MonoBehaviour b in Live())
				if(b.started && Live(b))
					Call(b, methodName);
		}

		/// <summary>Destroys every object at once, as loading an empty scene does, and resets time.</summary>
		public static void Clear()
		{
			foreach(GameObject go in objects.ToArray())
				DestroyNow(go);
			doomed.Clear();
			Time.time = Time.deltaTime = 0;
			Time.timeScale = 1;
			Quitting = false;
			Application.logCallback = null;
			Camera.current = null;
			Input.EndFrame();
		}

		internal static void Destroy(Object obj, float t)
		{
			if(obj != null)
				doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		private static void DestroyNow(Object obj)
		{
			if(obj == null)
				return;
			GameObject go = obj as GameObject;
			if(go != null) {
				foreach(Transform child in go.transform)
					DestroyNow(child.gameObject);
				foreach(Component c in go.components.ToArray())
					DestroyNow(c);
			}
			MonoBehaviour b = obj as MonoBehaviour;
			if(b != null) {
				b.routines.Clear();
				Call(b, "OnDestroy");
			}
			obj.destroyed = true;
			if(go != null) {
				go.transform.parent = null;
				objects.Remove(go);
			}
		}

		private static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach(GameObject go in objects.ToArray())
				foreach(Component c in go.components)
					if(c is MonoBehaviour)
						live.Add((MonoBehaviour)c);
			return live;
		}

		private static bool Live(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		internal static MethodInfo Find(Type type, string name, int parameters)
		{
			string key = type.FullName + "." + name + "/" + parameters;
			MethodInfo found;
			if(methods.TryGetValue(key, out found))
				return found;
			for(Type t = type; t != null && found == null; t = t.BaseType)
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if(m.Name == name && m.GetParameters().Length == parameters)
						found = m;
			return methods[key] = found;
		}

		/// <summary>
		/// Calls the method with the value, or with nothing where it takes none; an exception is
		/// logged as the engine does. False where the behaviour has no such method.
		/// </summary>
		internal static bool Call(MonoBehaviour b, string name, object value = null)
		{
			if(b == null)
				return false;
			MethodInfo m = Find(b.GetType(), name, 1);
			object[] args = { value };
			if(m == null) {
				m = Find(b.GetType(), name, 0);
				args = null;
			}
			if(m == null)
				return false;
			try {
				object result = m.Invoke(b, args);
				if(result is IEnumerator)
					b.StartCoroutine((IEnumerator)result);
			}
			catch(TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		/// <summary>
		/// Clones the object's whole hierarchy: each component is a fresh instance whose public
		/// fields are copied, lists and arrays copied, and references into the original pointed at
		/// their clones. The clones' Awake then runs.
		/// </summary>
		internal static Object Clone(Object original)
		{
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(root, null, map);
			copy.name = root.name + "(Clone)";
			copy.transform.localPosition = root.transform.position;
			foreach(KeyValuePair<Object, Object> pair in map)
				if(pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			foreach(Object o in map.Values)
				Call(o as MonoBehaviour, "Awake");
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.SetActive(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.parent = parent;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localScale = source.transform.localScale;
			go.transform.eulerAngles = source.transform.eulerAngles;
			foreach(Component c in source.components) {
				if(!(c is Transform)) {
					Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
					go.Attach(clone);
					map[c] = clone;
				}
			}
			foreach(Transform child in source.transform)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			for(Type t = source.GetType(); t != typeof(Component); t = t.BaseType) {
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if(!f.IsNotSerialized && !f.IsInitOnly && (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						f.SetValue(target, Map(f.GetValue(source), map));
			}
		}

		private static object Map(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if((object)o != null)
				return map.TryGetValue(o, out mapped) ? mapped : o;
			Array array = value as Array;
			if(array != null) {
				Array copy = (Array)array.Clone();
				for(int i = 0; i < copy.Length; i++)
					copy.SetValue(Map(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if(list != null && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach(object item in list)
					copy.Add(Map(item, map));
				return copy;
			}
			return value;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }

		static Screen() { SetResolution(480, 800, true); }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		/// <summary>The handler gets every log line; null removes it.</summary>
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

		/// <summary>Sends OnApplicationQuit to every behaviour and marks the application as quitting.</summary>
		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit");
			Engine.Quitting = true;
		}

		/// <summary>There is no browser here: the URL is printed.</summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(message + "", Environment.StackTrace, LogType.Log); }
		public static void LogError(object message) { Write(message + "", Environment.StackTrace, LogType.Error); }
		public static void LogError(object message, Object context) { LogError(message); }

		public static void LogException(Exception e)
		{
			Write(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
		}

		private static void Write(string message, string stackTrace, LogType type)
		{
			Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
			if(Application.logCallback != null)
				Application.logCallback(message, stackTrace, type);
		}
	}

	/// <summary>
	/// Kept in a plain text file, a key and its value a line, so a saved game survives a restart. The
	/// file is PLAYERPREFS_FILE, or playerprefs.txt in the working folder.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;
		private static string loadedPath;

		private static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt"; } }

		private static Dictionary<string, string> Values
		{
			get
			{
				if(values == null || loadedPath != FilePath) {
					loadedPath = FilePath;
					values = new Dictionary<string, string>();
					if(File.Exists(loadedPath))
						foreach(string line in File.ReadAllLines(loadedPath))
							values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
				}
				return values;
			}
		}

		public static string GetString(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : "";
		}

		public static int GetInt(string key)
		{
			int value;
			return int.TryParse(GetString(key), out value) ? value : 0;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, string> pair in Values)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(loadedPath, lines);
		}
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();
		private static int seedValue;

		public static int seed
		{
			get { return seedValue; }
			set { seedValue = value; generator = new System.Random(value); }
		}

		public static float value { get { return (float)generator.NextDouble(); } }

		/// <summary>The max is excluded.</summary>
		public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }

		public static float Range(float min, float max) { return min + (max - min) * value; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	/// <summary>
	/// Fed by the host before a frame. A button's or key's Down and Up hold for the one frame they
	/// happen in.
	/// </summary>
	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static Vector3 mousePosition;
		private static bool mouseHeld, mouseDown, mouseUp;
		private static readonly List<KeyCode> keysDown = new List<KeyCode>();

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		/// <summary>Presses or releases the left button where the mouse is.</summary>
		public static void SetMouseButton(bool pressed)
		{
			mouseDown = pressed && !mouseHeld;
			mouseUp = !pressed && mouseHeld;
			mouseHeld = pressed;
		}

		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		internal static void EndFrame()
		{
			mouseDown = mouseUp = false;
			keysDown.Clear();
		}
	}
}
