// Stand-in for the Unity engine's renderers, materials, text, immediate GUI, animator and audio.
// Nothing is drawn or heard: each keeps its state, GUI controls print a line, and an animator
// state or a clip runs for its length in game time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		private Material[] shared = new Material[0];

		public Material material
		{
			get
			{
				if(shared.Length == 0)
					shared = new Material[] { new Material("Default") };
				return shared[0];
			}
			set { shared = new Material[] { value }; }
		}

		public Material[] materials { get { return shared; } set { shared = value; } }
	}

	/// <summary>Every material has a _Color; other properties exist once set.</summary>
	public class Material : Object
	{
		public Color color = Color.white;
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();

		public Material(string name) { this.name = name; }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			floats = new Dictionary<string, float>(source.floats);
			textureScales = new Dictionary<string, Vector2>(source.textureScales);
		}

		public bool HasProperty(string propertyName) { return propertyName == "_Color" || floats.ContainsKey(propertyName); }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float value;
			return floats.TryGetValue(propertyName, out value) ? value : 0;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { textureScales[propertyName] = scale; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum TextAlignment { Left, Center, Right }

	public class TextMesh : Component
	{
		public string text = "";
		public TextAnchor anchor;
		public TextAlignment alignment;
		public float characterSize = 1;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
	}

	public class Texture2D : Object
	{
		public readonly int width, height;
		private readonly Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		public void SetPixels(Color[] colors) { colors.CopyTo(pixels, 0); }
		public void Apply() { }
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class GUIStyle
	{
		public int fontSize;
		public FontStyle fontStyle;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
		}
	}

	public class GUISkin
	{
		public GUIStyle button = new GUIStyle();
	}

	/// <summary>Each control prints one line: its kind, its text and its rect on the screen after GUI.matrix.</summary>
	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color backgroundColor = Color.white;
		public static GUISkin skin = new GUISkin();

		public static void Box(Rect position, string text, GUIStyle style) { Draw("Box", position, text); }

		/// <summary>Nothing clicks it here, so it returns false.</summary>
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Draw("Button", position, text);
			return false;
		}

		private static void Draw(string control, Rect r, string text)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.x + r.width, r.y + r.height, 0));
			Console.WriteLine("GUI.{0} \"{1}\" ({2:0.#}, {3:0.#}, {4:0.#}, {5:0.#})", control, text, a.x, a.y, b.x - a.x, b.y - a.y);
		}
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime;
	}

	/// <summary>Every state is one second long: there are no clips here.</summary>
	public class Animator : Behaviour
	{
		private float startTime = Time.time;

		public static int StringToHash(string name) { return name.GetHashCode(); }

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			startTime = Time.time - normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.normalizedTime = Time.time - startTime;
			return info;
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>A silent clip of that many samples at that frequency.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = (float)lengthSamples / frequency;
			return clip;
		}
	}

	/// <summary>Playing until the clip's length has passed, unless it loops.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		private bool playing;
		private float startTime;

		public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startTime < clip.length); } }

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop() { playing = false; }
	}
}
