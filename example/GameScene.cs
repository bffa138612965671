/*
 * Builds the whole playing scene in code, then drives it as a player would and reads it back as
 * text. Build makes every object and its components and wires Floor's and MainGame's fields to
 * them; the returned scene keeps those two for the later calls. Mouse, Swipe and Tap feed Input
 * and step Engine.Frame, and Swipe and a successful Tap each fill exactly one second of game time
 * through Run. Board and Show read the live objects afterwards, so their text is whatever the last
 * frames left.
 */
using System.Text;
using GoogleMobileAds.Api;
using Syletix.Controllers;
using UnityEngine;
using UnityObjectHelper;

/// <summary>
/// The host's part: builds in code what the game's scene holds, feeds the engine stand-in's
/// input and runs its frames. Art is blank: plain materials and silent clips with a length.
/// </summary>
public class GameScene
{
	public const float FrameTime = 1 / 60f;

	public MainGame main;
	public Floor floor;

	/// <summary>
	/// No frame runs here, so every behaviour's Start waits for the first Engine.Frame. Order
	/// matters where one object reads another: the door exists before winPath ends at its position,
	/// and each Button exists before transform.Find looks up its off marker.
	/// </summary>
	public static GameScene Build()
	{
		GameScene scene = new GameScene();
		GameObject cam = Make("Main Camera", null, new Vector3(0, 0, -10));
		cam.AddComponent<TouchController>().current_camera = cam.AddComponent<Camera>();
		Make("BgGround", null, new Vector3(0, 0, 5), new Vector3(20, 10, 1)).AddComponent<Renderer>().material = new Material("background");
		Make("light", null, Vector3.zero).AddComponent<DirLight>();

		Floor floor = scene.floor = Make("floor", null, Vector3.zero).AddComponent<Floor>();
		floor.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
		// Lays 16 cells on a 4 by 4 grid of unit spacing, row by row from the top left. x is i % 4
		// - 1.5 and y is 1.5 - i / 4 with integer division, so cell 6 sits at (0.5, 0.5) and cell
		// 15 at (1.5, -1.5), inside the 4 by 4 collider above.
		for(int i = 0; i < 16; i++)
			floor.cells.Add(Make("cell" + i, floor.transform, new Vector3(i % 4 - 1.5f, 1.5f - i / 4, 0)).transform);
		floor.blop_material1 = new Material("blop");
		floor.eye_material1 = new Material("eye");
		floor.sub_eye_material1 = new Material("sub eye");
		floor.blop_pref = MakeBlop("blop", new Vector3(20, 0, 0));
		floor.blopIndicator = MakeBlop("indicator", new Vector3(20, 2, 0));
		floor.blopColors = new Floor.BlopState[12];
		for(int i = 0; i < 12; i++) {
			floor.blopColors[i] = new Floor.BlopState();
			// Piece i carries 2 << i, from 2 for i = 0 up to 4096 for i = 11; Board applies the
			// same shift to blopId. The colour runs from red towards green as i grows.
			floor.blopColors[i].number = 2 << i;
			floor.blopColors[i].color = new Color(1 - i / 12f, i / 12f, 0.5f);
		}
		floor.blopInitSounds = Clips("init", 2, 0.5f);
		floor.blopMoveSounds = Clips("move", 2, 0.3f);
		floor.blopDoubleSounds = Clips("double", 2, 0.4f);
		floor.SpawnAnimation = Animation("spawn", Floor.BlopAnimationsType.Spawn, null);
		floor.StayAnimations = new Floor.BlopAnimation[] {
			Animation("stay", Floor.BlopAnimationsType.Stay, null),
			Animation("blink", Floor.BlopAnimationsType.Stay, Clips("blink", 1, 0.2f)[0]) };
		floor.FriendLeftAnimation = Animation("friend left", Floor.BlopAnimationsType.Friend, null);
		floor.FriendUpAnimation = Animation("friend up", Floor.BlopAnimationsType.Friend, null);
		floor.FriendRightAnimation = Animation("friend right", Floor.BlopAnimationsType.Friend, null);
		floor.FriendDownAnimation = Animation("friend down", Floor.BlopAnimationsType.Friend, null);

		// Each window starts inactive, so the buttons made under it are inactive in the hierarchy
		// too. Buttons sit at z = -6, one unit nearer the camera at z = -10 than their window's
		// backdrop at z = -5.
		floor.rateWin = Window("rateWin");
		Button<RateButton>("ratingWin", floor.rateWin, new Vector3(0, 0, -5), new Vector2(5, 5));
		for(int i = 0; i < 5; i++)
			Button<RateButton>("star" + i, floor.rateWin, new Vector3(i - 2, -1, -6), Vector2.one);
		floor.replayWin = Window("replayWin");
		Button<Button>("replayWin", floor.replayWin, new Vector3(0, 0, -5), new Vector2(5, 5));
		Button<Button>("replayOk", floor.replayWin, new Vector3(-1, -1, -6), Vector2.one);
		Button<Button>("replayNo", floor.replayWin, new Vector3(1, -1, -6), Vector2.one);
		floor.StartWin = Window("StartWin");
		Button<Button>("gameStartWin", floor.StartWin, new Vector3(0, 0, -5), new Vector2(5, 5));
		Button<Button>("easy", floor.StartWin, new Vector3(-1.5f, 1, -6), Vector2.one);
		Button<Button>("medium", floor.StartWin, new Vector3(0, 1, -6), Vector2.one);
		Button<Button>("hard", floor.StartWin, new Vector3(1.5f, 1, -6), Vector2.one);
		Button<Button>("startClose", floor.StartWin, new Vector3(2, -2, -6), Vector2.one);
		floor.EndWin = Window("EndWin");
		Make("winText", floor.EndWin.transform, new Vector3(0, 1, -6)).AddComponent<TextMesh>();
		Button<Button>("winClose", floor.EndWin, new Vector3(0, -1.5f, -6), Vector2.one);
		floor.gameMode = Make("gameMode", null, new Vector3(2, 4.5f, 0)).AddComponent<TextMesh>();
		GameObject door = Make("door", null, new Vector3(0, -3.5f, -0.5f));
		floor.winPath = Make("winPath", null, Vector3.zero).AddComponent<SmoothPath>();
		floor.winPath.ControlPoints = new Vector3[] { Vector3.zero, new Vector3(-2.5f, -1, -1), new Vector3(-2, -3.5f, -1), door.transform.position };
		floor.textEffect = Make("textEffect", null, Vector3.zero).AddComponent<TextMesh>();
		floor.textEffect.gameObject.SetActive(false);

		GameObject music = Make("music", null, Vector3.zero);
		AudioSource musicSource = music.AddComponent<AudioSource>();
		musicSource.clip = Clips("music", 1, 120)[0];
		musicSource.loop = true;
		MainGame main = scene.main = music.AddComponent<MainGame>();
		main.floor = floor;
		main.adMob = Make("adMob", null, Vector3.zero).AddComponent<GoogleMobileAdsScript>();
		main.adMob.bannerAdUnitId = "banner";
		main.adMob.interstitialAdUnitId = "interstitial";
		// Button gives every button an inactive child named off; here it becomes the marker that
		// Show reports as sound off or music off.
		main.soundOff = Button<Button>("soundOn", null, new Vector3(0, 3.5f, -2), Vector2.one).transform.Find("off").gameObject;
		main.musicOff = Button<Button>("musicOn", null, new Vector3(2, 3.5f, -2), Vector2.one).transform.Find("off").gameObject;
		Button<Button>("replay", null, new Vector3(-2, 3.5f, -2), Vector2.one);
		main.scoreText = Make("score", null, new Vector3(-2, 4.5f, 0)).AddComponent<TextMesh>();
		main.recordText = Make("record", null, new Vector3(0, 4.5f, 0)).AddComponent<TextMesh>();
		main.barRenderer = Make("bar", null, new Vector3(0, -4.5f, 0)).AddComponent<Renderer>();
		main.barRenderer.material = new Material("bar");
		main.door = door;
		main.blopAmbientSounds = Clips("ambient", 4, 2);
		main.debug_text = Make("debug_text", null, Vector3.zero).AddComponent<GUIText>();
		main.debug_text.gameObject.SetActive(false);
		return scene;
	}

	/// <summary>
	/// The parent is set before the local position and scale, so both are taken relative to it;
	/// with a null parent they are world values.
	/// </summary>
	private static GameObject Make(string name, Transform parent, Vector3 position, Vector3 scale)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		go.transform.localScale = scale;
		return go;
	}

	private static GameObject Make(string name, Transform parent, Vector3 position)
	{
		return Make(name, parent, position, Vector3.one);
	}

	private static Blop MakeBlop(string name, Vector3 position)
	{
		Blop blop = Make(name, null, position).AddComponent<Blop>();
		GameObject body = Make("body", blop.transform, Vector3.zero);
		body.AddComponent<Animator>();
		blop.blopRenderer = body.AddComponent<Renderer>();
		blop.blopRenderer.materials = new Material[] { new Material("blop"), new Material("eye"), new Material("sub eye") };
		blop.blopTransform = body.transform;
		return blop;
	}

	/// <summary>
	/// Each clip is mono, 44100 Hz and not streamed, with seconds × 44100 samples cut to an int:
	/// 0.5 s gives 22050. The names run name0, name1 and so on.
	/// </summary>
	private static AudioClip[] Clips(string name, int count, float seconds)
	{
		AudioClip[] clips = new AudioClip[count];
		for(int i = 0; i < count; i++)
			clips[i] = AudioClip.Create(name + i, (int)(seconds * 44100), 1, 44100, false);
		return clips;
	}

	private static Floor.BlopAnimation Animation(string name, Floor.BlopAnimationsType type, AudioClip sound)
	{
		Floor.BlopAnimation animation = new Floor.BlopAnimation();
		animation.name = name;
		animation.hash = Animator.StringToHash(name);
		animation.type = type;
		animation.sound = sound;
		return animation;
	}

	private static GameObject Window(string name)
	{
		GameObject window = Make(name, null, Vector3.zero);
		window.SetActive(false);
		return window;
	}

	/// <summary>A button with its collider; soundOn and musicOn hold the marker shown when off.</summary>
	private static T Button<T>(string name, GameObject window, Vector3 position, Vector2 size) where T : MonoBehaviour
	{
		GameObject go = Make(name, window == null ? null : window.transform, position);
		go.AddComponent<BoxCollider2D>().size = size;
		Make("off", go.transform, Vector3.zero).SetActive(false);
		return go.AddComponent<T>();
	}

	/// <summary>Runs frames of game time.</summary>
	public void Run(float seconds)
	{
		// The half-frame margin rounds to the nearest whole frame and absorbs float drift in t: 1
		// second gives 60 frames, FrameTime gives 1, and zero or a negative time gives none.
		for(float t = 0; t < seconds - FrameTime / 2; t += FrameTime)
			Engine.Frame(FrameTime);
	}

	/// <summary>One frame with the left button pressed or released over that world point.</summary>
	public static void Mouse(Vector3 world, bool pressed)
	{
		// SetMouseButton derives a press or release edge from the previous state, and that edge
		// lasts only this frame because Engine.Frame clears it at its end.
		Input.mousePosition = Camera.current.WorldToScreenPoint(world);
		Input.SetMouseButton(pressed);
		Engine.Frame(FrameTime);
	}

	/// <summary>A mouse drag across the board, then the rest of a second.</summary>
	public void Swipe(Vector2 direction)
	{
		// Press at the board's centre, drag 1.5 units while held, then release there. That is
		// three frames, so the Run below adds 57 to make one second. A direction of (1, 0) ends at
		// x = 1.5, still on the 4 wide board.
		Mouse(floor.transform.position, true);
		Mouse(floor.transform.position + (Vector3)(direction * 1.5f), true);
		Mouse(floor.transform.position + (Vector3)(direction * 1.5f), false);
		Run(1 - 3 * FrameTime);
	}

	/// <summary>A mouse click on the active object of that name with a collider, then the rest of a second.</summary>
	public bool Tap(string name)
	{
		// The first collider found with exactly that name is clicked. When nothing matches, no
		// frame runs and the result is false. Press and release take two frames, and Run adds 58.
		foreach(BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>()) {
			if(box.name == name) {
				Mouse(box.transform.position, true);
				Mouse(box.transform.position, false);
				Run(1 - 2 * FrameTime);
				return true;
			}
		}
		return false;
	}

	/// <summary>The board row by row, the number on each piece and . where empty.</summary>
	public string Board()
	{
		StringBuilder board = new StringBuilder();
		// Each entry is padded to six characters, and a line ends after every fourth; a blopId of
		// 3 prints as 16 after four spaces.
		for(int i = 0; i < floor.blops.Length; i++)
			board.Append((floor.blops[i] == null ? "." : (2 << floor.blops[i].blopId) + "").PadLeft(6)).Append(i % 4 == 3 ? "\n" : "");
		return board.ToString();
	}

	/// <summary>What the screen shows.</summary>
	public string Show()
	{
		StringBuilder screen = new StringBuilder(Board());
		screen.AppendFormat("score {0}  record {1}  target {2}\n", main.scoreText.text, main.recordText.text, floor.gameMode.text);
		foreach(GameObject window in new GameObject[] { floor.rateWin, floor.replayWin, floor.StartWin, floor.EndWin })
			if(window.activeSelf)
				screen.AppendLine("window open: " + window.name);
		if(floor.EndWin.activeSelf)
			screen.AppendLine("winText: " + floor.EndWin.transform.Find("winText").GetComponent<TextMesh>().text);
		if(main.soundOff.activeSelf)
			screen.AppendLine("sound off");
		if(main.musicOff.activeSelf)
			screen.AppendLine("music off");
		if(main.debug_text.gameObject.activeSelf)
			screen.AppendLine("debug: " + main.debug_text.text.Trim());
		// The banner is null until CreateBanner runs and then shows as none with 0 loads.
		// ShownCount is static, so it counts across every InterstitialAd.
		BannerView banner = main.adMob.bannerView;
		screen.AppendFormat("banner: {0}, {1} loads; interstitials shown: {2}\n", banner == null ? "none" : banner.IsShown ? "shown" : "hidden",
			banner == null ? 0 : banner.LoadCount, InterstitialAd.ShownCount);
		return screen.ToString();
	}
}
