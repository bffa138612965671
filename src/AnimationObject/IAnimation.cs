using UnityEngine;

namespace AnimationObject
{
	/// <summary>
	/// An animation that AnimatorManager drives once a frame until it is complete.
	/// </summary>
	public interface IAnimation
	{
		Transform Target { get; }

		AnimatorMode AnimMode { get; }

		bool IsComplete { get; }

		AnimationAction EndAnimation { get; set; }

		AnimationAction<IAnimation> EndAnimationExt { get; set; }

		void UpdateAnimation();
	}
}
