/*
 * Each test builds objects, advances the engine with the inherited Frames helper and checks the
 * result. The touch test presses and releases at collider boxes through GameScene.Mouse and
 * compares the messages each Recorder logged. The sound test follows a played clip's object until
 * it is destroyed. The GUI test captures the draw calls of one frame with Printed.
 */
using System.Collections.Generic;
using Syletix.Controllers;
using UnityEngine;
using Xunit;

public class SceneJobTests : EngineTest
{
	/// <summary>Records the touch messages that reach its object.</summary>
	public class Recorder : MonoBehaviour
	{
		/// <summary>
		/// Message names in arrival order; drag entries also carry the other object's name from
		/// d.trans_object.
		/// </summary>
		public List<string> got = new List<string>();

		void xOnTouchBegan(TouchData d) { got.Add("Began"); }
		void xOnTap(TouchData d) { got.Add("Tap"); }
		void xOnTouchEnded(TouchData d) { got.Add("Ended"); }
		void xOnTouchLeave(TouchData d) { got.Add("Leave"); }
		void xOnTouchDragIn(TouchData d) { got.Add("DragIn:" + d.trans_object.name); }
		void xOnTouchDragOver(TouchData d) { got.Add("DragOver:" + d.trans_object.name); }
		void xOnTouchAnyEvent(TouchData d) { got.Add("Any"); }
	}

	/// <summary>
	/// Adds a 2D or 3D box collider so that both physics paths can be tested.
	/// </summary>
	private static Recorder Box(string name, Vector3 position, bool in2D)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		if(in2D)
			go.AddComponent<BoxCollider2D>();
		else
			go.AddComponent<BoxCollider>();
		return go.AddComponent<Recorder>();
	}

	[Fact]
	public void TouchControllerSendsTapsDragsAndListenerEvents()
	{
		GameObject cam = new GameObject("camera");
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<TouchController>().current_camera = cam.AddComponent<Camera>();
		Recorder a = Box("a", new Vector3(-2, 0, 0), true), b = Box("b", new Vector3(2, 0, 0), true);
		Recorder solid = Box("solid", new Vector3(0, 3, 0), false), listener = Box("listener", new Vector3(0, -3, 5), false);
		Frames(1);
		TouchController.current.add2DListener(listener.gameObject, 0);

		GameScene.Mouse(a.transform.position, true);
		GameScene.Mouse(a.transform.position, false);
		Assert.Equal(new[] { "Began", "Tap", "Ended", "Leave" }, a.got);
		// The listener is never touched, yet it logs Any once for the press and once for the
		// release.
		Assert.Equal(new[] { "Any", "Any" }, listener.got);

		a.got.Clear();
		GameScene.Mouse(a.transform.position, true);
		GameScene.Mouse(b.transform.position, true);
		GameScene.Mouse(b.transform.position, false);
		// When a press on a moves to b and is released there, a gets DragOver:b and Leave. b gets
		// DragIn:a and Ended, with no Tap.
		Assert.Equal(new[] { "Began", "DragOver:b", "Leave" }, a.got);
		Assert.Equal(new[] { "DragIn:a", "Ended" }, b.got);

		// solid has a 3D collider and expects the same sequence as the 2D box a.
		GameScene.Mouse(solid.transform.position, true);
		GameScene.Mouse(solid.transform.position, false);
		Assert.Equal(new[] { "Began", "Tap", "Ended", "Leave" }, solid.got);
	}

	[Fact]
	public void PlaySoundPlaysTheClipOnAnObjectGoneASecondAfterIt()
	{
		// At 44100 Hz, 22050 samples last 0.5 s.
		AudioSource source = SoundPlayer.playSound(AudioClip.Create("plop", 22050, 1, 44100, false), false, 0.3f);
		Frames(1);
		Assert.Equal("plop", source.gameObject.name);
		Assert.True(source.isPlaying);
		Assert.Equal(0.3f, source.volume);
		Frames(30);
		Assert.False(source.isPlaying);
		Assert.True(source != null);
		Frames(60);
		Assert.True(source == null);
		Assert.Null(GameObject.Find("plop"));
	}

	/// <summary>
	/// Box is centred and scales with height: 768x1024 doubles 192x256 to 384x512 at (192, 256).
	/// The last button is 0.8 of the box width, here 307.2.
	/// </summary>
	[Theory]
	[InlineData(768, 1024, "GUI.Box \"\" (192, 256, 384, 512)", "GUI.Button \"65536\" (230.4, 569.6, 307.2, 80)")]
	[InlineData(1024, 512, "GUI.Box \"\" (416, 128, 192, 256)", "GUI.Button \"65536\" (435.2, 284.8, 153.6, 40)")]
	public void GameGuiDrawsItsPanelScaledToTheScreen(int width, int height, string box, string lastButton)
	{
		Screen.SetResolution(width, height, true);
		GameGUI gui = new GameObject("gui").AddComponent<GameGUI>();
		gui.GuiSize = new Vector2(192, 256);
		gui.GuiButtonSize = 40;
		string[] lines = Printed(() => Frames(1)).Trim().Split('\n');
		Assert.Equal(4, lines.Length);
		Assert.Equal(box, lines[0].Trim());
		Assert.StartsWith("GUI.Button \"2048\"", lines[1]);
		Assert.StartsWith("GUI.Button \"16384\"", lines[2]);
		Assert.Equal(lastButton, lines[3].Trim());
	}
}
