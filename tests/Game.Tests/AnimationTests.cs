/*
 * Plays each animation kind on a small parent-and-child target and checks, frame by frame at 1/60
 * s, where it stands, when it ends and that its end callback runs, both in the default timed mode
 * and in AnimatorMode.SpeedAnimate. A timed run takes its duration divided by the frame time, so
 * 0.5 s is 30 frames. In speed mode the tests' numbers fit a step of the given amount each frame.
 * Two tests cover the shared update list: one where an animation finishes mid-frame, and one where
 * a registered item leaves during a scene reset. The last test checks SmoothPath's sampled
 * positions.
 */
using AnimationObject;
using UnityEngine;
using UnityObjectHelper;
using Xunit;

public class AnimationTests : EngineTest
{
	/// <summary>
	/// Builds a parent with a "body" material and a child with an "eye" material, so fade tests can
	/// check both renderers and scale tests can read the child's lossy scale through the parent.
	/// </summary>
	private static Transform Target()
	{
		GameObject go = new GameObject("target");
		go.AddComponent<Renderer>().material = new Material("body");
		GameObject child = new GameObject("child");
		child.AddComponent<Renderer>().material = new Material("eye");
		child.transform.parent = go.transform;
		return go.transform;
	}

	[Fact]
	public void MoveToReachesItsEndInTimeAndSpeedMode()
	{
		Transform t = Target();
		bool ended = false;
		// 0.5 s at 1/60 s a frame is 30 frames, so after 24 it is still part way along, and by
		// frame 31 it has ended exactly on (3, 0, 0).
		AnimMoveTo.PlayMoveTo(t, new Vector3(3, 0, 0), 0.5f, () => ended = true);
		Frames(24);
		Assert.False(ended);
		Assert.InRange(t.position.x, 1f, 2.9f);
		Frames(7);
		Assert.True(ended);
		Assert.Equal(new Vector3(3, 0, 0), t.position);

		IAnimation done = null;
		// From (3, 0, 0) to (3, 1, 0) is 1 unit, and the test expects arrival on the fourth frame,
		// as a step of 0.25 a frame gives; EndAnimationExt hands back the animation, whose Target
		// is t.
		AnimMoveTo.PlayMoveTo(t, AnimatorMode.SpeedAnimate, new Vector3(3, 1, 0), 0.25f).EndAnimationExt = a => done = a;
		Frames(3);
		Assert.Null(done);
		Frames(1);
		Assert.Equal(t, done.Target);
		Assert.Equal(new Vector3(3, 1, 0), t.position);
	}

	[Fact]
	public void TheAnimationAfterOneThatCompletesIsStillUpdatedThatFrame()
	{
		Transform first = Target(), second = Target();
		// The first ends on its first frame, while the second moves 6 units over 60 frames, 0.1
		// for that frame, so a finishing animation must not make the update skip the one after it.
		AnimMoveTo.PlayMoveTo(first, new Vector3(1, 0, 0), 1 / 60f);
		AnimMoveTo.PlayMoveTo(second, new Vector3(6, 0, 0), 1f);
		Frames(1);
		Assert.Equal(new Vector3(1, 0, 0), first.position);
		Assert.Equal(0.1f, second.position.x, 4);
	}

	/// <summary>An item that unregisters itself when the scene is reset.</summary>
	private class SelfRemover : IUpdatable
	{
		public void OnAwake() { }
		public void OnStart() { }
		public void OnUpdate() { }
		public void OnFixedUpdate() { }
		public void OnLateUpdate() { }
		/// <summary>
		/// Unregisters while the reset is still going through the registered items, which changes
		/// the list being walked.
		/// </summary>
		public void OnResetScene() { UpdateManager.Inst.UnRegisterUpdate(this); }
		public bool StatusUpdate { get; set; }
	}

	[Fact]
	public void AnimationsStillPlayAfterASceneResetThatAnItemLeavesDuring()
	{
		// The reset must survive this item leaving partway through, and the animation started
		// afterwards proves the manager still updates.
		UpdateManager.Inst.RegisterUpdate(new SelfRemover());
		AnimMoveTo.PlayMoveTo(Target(), new Vector3(1, 0, 0), 1 / 60f);
		Engine.Clear();
		Transform t = Target();
		AnimMoveTo.PlayMoveTo(t, new Vector3(1, 0, 0), 1 / 60f);
		Frames(1);
		Assert.Equal(new Vector3(1, 0, 0), t.position);
	}

	[Fact]
	public void MoveToPathPassesEachPointInTimeAndSpeedMode()
	{
		Transform t = Target();
		Vector3[] path = { Vector3.zero, new Vector3(1, 0, 0), new Vector3(1, 1, 0) };
		bool ended = false;
		// The path is two units long over 1 s, so after 30 frames it is at the corner and after 62
		// it has ended on the last point.
		AnimMoveToPath.PlayMoveToPath(t, path, 1f, () => ended = true);
		Frames(30);
		Assert.Equal(new Vector3(1, 0, 0), t.position);
		Frames(32);
		Assert.True(ended);
		Assert.Equal(path[2], t.position);

		// Speed mode at 0.5 a frame from (1, 1, 0): three frames give y 2.5 and the fourth arrives
		// at 3; the callback clearing ended shows that it ran.
		AnimMoveToPath.PlayMoveToPath(t, AnimatorMode.SpeedAnimate, new Vector3[] { new Vector3(1, 3, 0) }, 0.5f, () => ended = false);
		Frames(3);
		Assert.Equal(new Vector3(1, 2.5f, 0), t.position);
		Frames(1);
		Assert.False(ended);
		Assert.Equal(new Vector3(1, 3, 0), t.position);
	}

	[Fact]
	public void FadeToChangesEveryMaterialUnderTheTarget()
	{
		Transform t = Target();
		Material eye = t.Find("child").renderer.material;
		bool ended = false;
		// Fades alpha from 1 to 0.2 over 0.5 s, so halfway, at frame 15, it should be near 0.6.
		AnimFadeTo.PlayFadeTo(t, 1f, 0.2f, 0.5f, () => ended = true);
		Frames(15);
		Assert.InRange(eye.color.a, 0.5f, 0.7f);
		Frames(16);
		Assert.True(ended);
		Assert.Equal(0.2f, eye.color.a, 3);
		Assert.Equal(0.2f, t.renderer.material.color.a, 3);

		// Back up from 0.2 at 0.25 a frame: three frames give 0.95, and the fourth stops at 1
		// rather than overshooting.
		AnimFadeTo.PlayFadeTo(t, AnimatorMode.SpeedAnimate, 1f, 0.25f, () => ended = false);
		Frames(3);
		Assert.Equal(0.95f, eye.color.a, 3);
		Frames(1);
		Assert.False(ended);
		Assert.Equal(1f, t.renderer.material.color.a);
	}

	[Fact]
	public void RotateToAndScaleToReachTheirEndInTimeAndSpeedMode()
	{
		Transform t = Target();
		int ended = 0;
		AnimRotateTo.PlayRotateTo(t, new Vector3(0, 0, 90), 0.5f, () => ended++);
		AnimScaleTo.PlayScaleTo(t, new Vector3(2, 2, 2), 0.5f, () => ended++);
		// Both timed runs need 30 frames, and 31 leaves room so that both callbacks have run.
		Frames(31);
		Assert.Equal(2, ended);
		Assert.Equal(new Vector3(0, 0, 90), t.eulerAngles);
		Assert.Equal(new Vector3(2, 2, 2), t.localScale);
		// The child keeps a local scale of 1, so Transform.lossyScale multiplies it by the
		// parent's 2.
		Assert.Equal(new Vector3(2, 2, 2), t.Find("child").lossyScale);

		// At 30 degrees a frame from 90, one frame gives 120 and three give 180; the scale moves z
		// from 2 to 1 at 0.5 a frame, so it finishes in two frames.
		AnimRotateTo.PlayRotateTo(t, AnimatorMode.SpeedAnimate, new Vector3(0, 0, 180), 30f, () => ended++);
		AnimScaleTo.PlayScaleTo(t, AnimatorMode.SpeedAnimate, new Vector3(2, 2, 1), 0.5f, () => ended++);
		Frames(1);
		Assert.Equal(new Vector3(0, 0, 120), t.eulerAngles);
		Frames(2);
		Assert.Equal(4, ended);
		Assert.Equal(new Vector3(0, 0, 180), t.eulerAngles);
		Assert.Equal(new Vector3(2, 2, 1), t.localScale);
	}

	[Fact]
	public void ShakeStaysWithinItsAmountAndReturnsToTheCentre()
	{
		Transform t = Target();
		t.position = new Vector3(1, 1, 0);
		bool ended = false;
		// With z locked, z must stay 0 and x within 0.5 of its start, and after 31 frames the
		// shake has ended back at (1, 1, 0).
		AnimShake.PlayShake(t, 0.5f, 0.5f, new AxisLocked(false, false, true)).EndAnimation = () => ended = true;
		Frames(1);
		Assert.NotEqual(new Vector3(1, 1, 0), t.position);
		Assert.InRange(t.position.x, 0.5f, 1.5f);
		Assert.Equal(0f, t.position.z);
		Frames(30);
		Assert.True(ended);
		Assert.Equal(new Vector3(1, 1, 0), t.position);
	}

	[Fact]
	public void SmoothPathRunsFromTheFirstToTheLastPointAndBendsBetween()
	{
		UnityObjectHelper.SmoothPath path = new GameObject("path").AddComponent<UnityObjectHelper.SmoothPath>();
		// The four control points make an arch, so the sampled positions should start and end on
		// the outer points and bulge upward near x 2 in the middle.
		path.ControlPoints = new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, 4, 0), new Vector3(4, 4, 0), new Vector3(4, 0, 0) };
		path.CalculatePath();
		Assert.Equal(path.ControlPoints[0], path.Positions[0]);
		Assert.Equal(path.ControlPoints[3], path.Positions[path.Positions.Length - 1]);
		Vector3 middle = path.Positions[path.Positions.Length / 2];
		Assert.InRange(middle.y, 2.5f, 4f);
		Assert.InRange(middle.x, 1f, 3f);
	}
}
