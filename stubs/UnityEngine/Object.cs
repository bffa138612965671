// Stand-in for the Unity engine's object model: objects, components, transforms, behaviours and
// their coroutines, run for real by Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] private string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object equals null and is false, as in the engine.
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.destroyed, yNull = (object)y == null || y.destroyed;
			return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>Takes effect at the end of the frame, or once the seconds have passed.</summary>
		public static void Destroy(Object obj, float t = 0) { Engine.Destroy(obj, t); }

		/// <summary>There is one scene here, and Engine.Clear ends it whole, so nothing is kept.</summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static Object Instantiate(Object original) { return Engine.Clone(original); }

		/// <summary>The live components of type T on active objects.</summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach(GameObject go in Engine.objects.ToArray())
				if(!go.destroyed && go.activeInHierarchy)
					foreach(Component c in go.components)
						if(c is T && !c.destroyed)
							found.Add((T)c);
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.objects.Add(this);
		}

		public GameObject() : this("New Game Object") { }

		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { active = value; }

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		/// <summary>Runs the new behaviour's Awake at once.</summary>
		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			Engine.Call(c as MonoBehaviour, "Awake");
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach(Component c in components)
				if(c is T && !c.destroyed)
					return (T)c;
			return null;
		}

		/// <summary>An active object of that name, or null.</summary>
		public static GameObject Find(string name)
		{
			foreach(GameObject go in Engine.objects)
				if(!go.destroyed && go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		/// <summary>Calls the method of that name, of any visibility, on each behaviour of an active object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if(activeInHierarchy)
				foreach(Component c in components.ToArray())
					if(c is MonoBehaviour && !c.destroyed)
						received |= Engine.Call((MonoBehaviour)c, methodName, value);
			if(!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		[NonSerialized] private GameObject owner;

		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
	}

	/// <summary>
	/// World values follow the parent chain by translation and scale; a rotation turns nothing else.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		private Vector3 angles;
		[NonSerialized] private Transform parentTransform;
		[NonSerialized] private readonly List<Transform> children = new List<Transform>();

		public Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition); }
			set { localPosition = parent == null ? value : Divide(value - parent.position, parent.lossyScale); }
		}

		/// <summary>Read back in the 0 to 360 range.</summary>
		public Vector3 eulerAngles
		{
			get { return new Vector3(Wrap(angles.x), Wrap(angles.y), Wrap(angles.z)); }
			set { angles = value; }
		}

		/// <summary>Keeps the world position and scale, as in the engine.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 pos = position, scale = lossyScale;
				if(parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if(value != null)
					value.children.Add(this);
				localScale = value == null ? scale : Divide(scale, value.lossyScale);
				position = pos;
			}
		}

		/// <summary>A child of that name, active or not.</summary>
		public Transform Find(string name)
		{
			foreach(Transform child in children)
				if(child.name == name)
					return child;
			return null;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		private static float Wrap(float a) { return (a % 360 + 360) % 360; }
		private static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;
		[NonSerialized] internal readonly List<Coroutine> routines = new List<Coroutine>();

		/// <summary>Runs the routine to its first yield at once; the rest runs once a frame after Update.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Run(routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			return Run((IEnumerator)Engine.Find(GetType(), methodName, 0).Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach(Coroutine c in routines)
				if(c.methodName == methodName)
					c.done = true;
		}

		private Coroutine Run(IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine(routine, methodName);
			routines.Add(c);
			c.Step();
			return c;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		private readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;
		private int resumeFrame;
		private float resumeTime;

		internal Coroutine(IEnumerator routine, string methodName)
		{
			this.routine = routine;
			this.methodName = methodName;
		}

		internal bool Due { get { return !done && Engine.frameCount >= resumeFrame && Time.time >= resumeTime; } }

		/// <summary>Runs to the next yield; null or a number waits a frame, WaitForSeconds its game time.</summary>
		internal void Step()
		{
			try {
				done = !routine.MoveNext();
			}
			catch(Exception e) {
				done = true;
				Debug.LogException(e);
			}
			resumeFrame = Engine.frameCount + 1;
			WaitForSeconds wait = done ? null : routine.Current as WaitForSeconds;
			resumeTime = wait == null ? 0 : Time.time + wait.seconds;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }
}
