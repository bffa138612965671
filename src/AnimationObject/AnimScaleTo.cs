/*
 * Scales a transform's localScale from a start vector to an end vector across repeated
 * UpdateAnimation calls. InitParams prepares either a clock (TimeAnimate) or a fixed step vector
 * in scale space (SpeedAnimate). UpdateAnimation advances it, writes localScale, and sets
 * IsComplete on arrival or once the target is destroyed. The static PlayScaleTo overloads build an
 * instance, optionally attach a completion callback, and register it with AnimatorManager.Inst.
 */
using UnityEngine;

namespace AnimationObject
{
	/// <summary>
	/// 道具缩放动画
	/// </summary>
	public class AnimScaleTo : IAnimation
	{
		#region Constractor Methods
		
		/// <summary>
		/// Without a start scale, the target's localScale at construction time is used, which is
		/// relative to its parent.
		/// </summary>
		public AnimScaleTo(Transform target,
		                   Vector3 endScale,
		                   float value)
		{
			this.target = target;
			this.startVector = target.localScale;
			this.endVector = endScale;
			this.actionValue = value;
			InitParams();
		}
		
		public AnimScaleTo(Transform target,
		                   Vector3 startScale,
		                   Vector3 endScale,
		                   float value)
		{
			this.target = target;
			this.startVector = startScale;
			this.endVector = endScale;
			this.actionValue = value;
			InitParams();
		}
		
		/// <summary>
		/// value is seconds under TimeAnimate and scale-vector length per update call under
		/// SpeedAnimate.
		/// </summary>
		public AnimScaleTo(Transform target,
		                   AnimatorMode mode,
		                   Vector3 endScale,
		                   float value)
		{
			this.target = target;
			this.animMode = mode;
			this.startVector = target.localScale;
			this.endVector = endScale;
			this.actionValue = value;
			InitParams();
		}
		
		public AnimScaleTo(Transform target,
		                   AnimatorMode mode,
		                   Vector3 startScale,
		                   Vector3 endScale,
		                   float value)
		{
			this.target = target;
			this.animMode = mode;
			this.startVector = startScale;
			this.endVector = endScale;
			this.actionValue = value;
			InitParams();
		}
		
		#endregion
		
		//动画目标

		private Transform target;
		
		public Transform Target
		{
			get { return target; }
		}
		
		//动画模式

		private AnimatorMode animMode;
		
		public AnimatorMode AnimMode
		{
			get { return animMode; }
		}
		
		//动画是否完成

		private bool isComplete = false;
		
		public bool IsComplete
		{
			get { return isComplete; }
		}
		
		//结束动画事件

		private AnimationAction endAnimation;
		
		public AnimationAction EndAnimation
		{
			get { return endAnimation; }
			set { endAnimation = value; }
		}

		private AnimationAction<IAnimation> endAnimationExt;
		
		public AnimationAction<IAnimation> EndAnimationExt
		{
			get { return endAnimationExt; }
			set { endAnimationExt = value; }
		}
		
		//动画参数

		private Vector3 startVector;
		private Vector3 endVector;
		private float actionValue;
		private float nowTime;
		private Vector3 scaleDirection;
		private float scaleDistance;
		private Vector3 stepWay;
		private Vector3 passedWay;
		
		/**
		 * 初始化动画
		 */
		private void InitParams()
		{
			if (animMode == AnimatorMode.TimeAnimate)
			{
				nowTime = 0;
			}
			else if (animMode == AnimatorMode.SpeedAnimate)
			{
				// Example: (1,1,1) to (2,2,2) gives direction (1,1,1) and a distance of about
				// 1.732; with value 0.5, each axis grows by about 0.289 per call.
				scaleDirection = endVector - startVector;
				scaleDistance = scaleDirection.magnitude;
				stepWay = scaleDirection.normalized * actionValue;
				passedWay = Vector3.zero;
			}
		}
		
		/**
		 * 更新动画
		 */
		public void UpdateAnimation()
		{
			// A destroyed target compares equal to null in Unity, so the animation ends instead of
			// writing to it.
			if (target == null)
			{
				isComplete = true;
				return;
			}

			if (animMode == AnimatorMode.TimeAnimate) //时间动画模式
			{
				nowTime += Time.deltaTime;
				
				// With actionValue 0.5 and 0.1 s frames, the first call yields fraction 0.2, so
				// scaling from (1,1,1) to (2,2,2) gives (1.2,1.2,1.2).
				Vector3 nowScale = Vector3.Lerp(startVector, endVector, nowTime / actionValue);
				target.localScale = nowScale;

				// Lerp clamps the fraction at 1, so after actionValue seconds nowScale equals
				// endVector and the animation completes; equal start and end complete on the first
				// call.
				if (nowScale == endVector)
				{
					isComplete = true;
				}
			}
			else if (animMode == AnimatorMode.SpeedAnimate) //速度动画模式
			{
				// The step is per call, not scaled by deltaTime, so the duration follows the
				// update rate.
				passedWay = passedWay + stepWay;

				// Trace with the example above: path lengths 0.5, 1.0 and 1.5 are applied in turn;
				// on call 4, 2.0 >= 1.732 and the scale snaps exactly to (2,2,2).
				if (passedWay.magnitude >= scaleDistance)
				{
					target.localScale = endVector;
					
					isComplete = true;
				}
				else
				{
					// The scale is recomputed from startVector on each call, so scale changes made
					// by other code in between are overwritten.
					target.localScale = startVector + passedWay;
				}
			}
		}
		
		#region Animation Static Methods
		
		/*
		 * 初始化并注册动画
		 */
		
		public static IAnimation PlayScaleTo(Transform target, Vector3 endScale, float time)
		{
			// Returns the registered instance so callers can poll IsComplete or set
			// EndAnimationExt.
			AnimScaleTo animation = new AnimScaleTo(target, endScale, time);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayScaleTo(Transform target, Vector3 startScale, Vector3 endScale, float time)
		{
			AnimScaleTo animation = new AnimScaleTo(target, startScale, endScale, time);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayScaleTo(Transform target, AnimatorMode mode, Vector3 endScale, float value)
		{
			AnimScaleTo animation = new AnimScaleTo(target, mode, endScale, value);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayScaleTo(Transform target, AnimatorMode mode, Vector3 startScale, Vector3 endScale, float value)
		{
			AnimScaleTo animation = new AnimScaleTo(target, mode, startScale, endScale, value);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayScaleTo(Transform target, Vector3 endScale, float time, AnimationAction completeEvent)
		{
			AnimScaleTo animation = new AnimScaleTo(target, endScale, time);
			// The callback is attached before registration, so it is already set when the manager
			// first receives the animation.
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayScaleTo(Transform target, Vector3 startScale, Vector3 endScale, float time, AnimationAction completeEvent)
		{
			AnimScaleTo animation = new AnimScaleTo(target, startScale, endScale, time);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayScaleTo(Transform target, AnimatorMode mode, Vector3 endScale, float value, AnimationAction completeEvent)
		{
			AnimScaleTo animation = new AnimScaleTo(target, mode, endScale, value);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayScaleTo(Transform target, AnimatorMode mode, Vector3 startScale, Vector3 endScale, float value, AnimationAction completeEvent)
		{
			AnimScaleTo animation = new AnimScaleTo(target, mode, startScale, endScale, value);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		#endregion //Animation Static Methods
	}
}
