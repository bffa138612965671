/*
 * Rotates a transform by interpolating its world Euler angles between a start triple and an end
 * triple. InitParams sets up a clock (TimeAnimate) or a fixed step vector in angle space
 * (SpeedAnimate). UpdateAnimation advances it, writes target.eulerAngles, and sets IsComplete on
 * arrival or when the target is gone. The static PlayRotateTo overloads construct an instance,
 * optionally attach a completion callback, and register it with AnimatorManager.Inst.
 */
using UnityEngine;

namespace AnimationObject
{
	/// <summary>
	/// 道具旋转动画
	/// </summary>
	public class AnimRotateTo : IAnimation
	{
		#region Constractor Methods
		
		/// <summary>
		/// Without a start, the target's current eulerAngles are captured here, and Unity reports
		/// them in the 0 to 360 range.
		/// </summary>
		public AnimRotateTo(Transform target,
		                    Vector3 endAngles,
		                    float value)
		{
			this.target = target;
			this.startVector = target.eulerAngles;
			this.endVector = endAngles;
			this.actionValue = value;
			InitParams();
		}
		
		public AnimRotateTo(Transform target,
		                    Vector3 startAngles,
		                    Vector3 endAngles,
		                    float value)
		{
			this.target = target;
			this.startVector = startAngles;
			this.endVector = endAngles;
			this.actionValue = value;
			InitParams();
		}
		
		/// <summary>
		/// value is seconds under TimeAnimate and degrees of angle-vector length per update call
		/// under SpeedAnimate.
		/// </summary>
		public AnimRotateTo(Transform target,
		                    AnimatorMode mode,
		                    Vector3 endAngles,
		                    float value)
		{
			this.target = target;
			this.animMode = mode;
			this.startVector = target.eulerAngles;
			this.endVector = endAngles;
			this.actionValue = value;
			InitParams();
		}
		
		public AnimRotateTo(Transform target,
		                    AnimatorMode mode,
		                    Vector3 startAngles,
		                    Vector3 endAngles,
		                    float value)
		{
			this.target = target;
			this.animMode = mode;
			this.startVector = startAngles;
			this.endVector = endAngles;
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
		private Vector3 rotateDirection;
		private float rotateDistance;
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
				// The angles are treated as a plain 3D vector whose length is the distance to
				// cover; for example, (0,0,0) to (0,90,0) gives rotateDistance 90.
				rotateDirection = endVector - startVector;
				rotateDistance = rotateDirection.magnitude;
				stepWay = rotateDirection.normalized * actionValue;
				passedWay = Vector3.zero;
			}
		}
		
		/**
		 * 更新动画
		 */
		public void UpdateAnimation()
		{
			// A destroyed target compares equal to null in Unity, which ends the animation without
			// touching the transform.
			if (target == null)
			{
				isComplete = true;
				return;
			}

			if (animMode == AnimatorMode.TimeAnimate) //时间动画模式
			{
				nowTime += Time.deltaTime;
				
				// Each component is interpolated as a plain number with no wrap-around, so going
				// from (0,350,0) to (0,10,0) passes through 180 rather than through 0.
				Vector3 nowAngles = Vector3.Lerp(startVector, endVector, nowTime / actionValue);
				target.eulerAngles = nowAngles;

				// Lerp clamps at 1, so the value compared here is exactly endVector once the time
				// is up. The check uses the computed angles, not the transform's readback, which
				// Unity may report in another form.
				if (nowAngles == endVector)
				{
					isComplete = true;
				}
			}
			else if (animMode == AnimatorMode.SpeedAnimate) //速度动画模式
			{
				// The step is per call, not scaled by deltaTime, so the speed is tied to the
				// update rate.
				passedWay = passedWay + stepWay;
				
				// Trace with start (0,0,0), end (0,90,0), value 30: calls 1 and 2 set 30 and 60
				// degrees; call 3 reaches 90 >= 90 and snaps to endVector.
				if (passedWay.magnitude >= rotateDistance)
				{
					target.eulerAngles = endVector;
					
					isComplete = true;
				}
				else
				{
					// The angles are built from startVector on each call, so the result does not
					// depend on the Euler angles the transform reports back.
					target.eulerAngles = startVector + passedWay;
				}
			}
		}
		
		#region Animation Static Methods
		
		/*
		 * 初始化并注册动画
		 */
		
		public static IAnimation PlayRotateTo(Transform target, Vector3 endEulerAngles, float time)
		{
			// The instance is returned so callers can poll IsComplete or set EndAnimationExt.
			AnimRotateTo animation = new AnimRotateTo(target, endEulerAngles, time);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayRotateTo(Transform target, Vector3 startEulerAngles, Vector3 endEulerAngles, float time)
		{
			AnimRotateTo animation = new AnimRotateTo(target, startEulerAngles, endEulerAngles, time);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayRotateTo(Transform target, AnimatorMode mode, Vector3 endEulerAngles, float value)
		{
			AnimRotateTo animation = new AnimRotateTo(target, mode, endEulerAngles, value);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayRotateTo(Transform target, AnimatorMode mode, Vector3 startEulerAngles, Vector3 endEulerAngles, float value)
		{
			AnimRotateTo animation = new AnimRotateTo(target, mode, startEulerAngles, endEulerAngles, value);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayRotateTo(Transform target, Vector3 endEulerAngles, float time, AnimationAction completeEvent)
		{
			AnimRotateTo animation = new AnimRotateTo(target, endEulerAngles, time);
			// The callback is attached before registration, so the manager receives the animation
			// with it already set.
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayRotateTo(Transform target, Vector3 startEulerAngles, Vector3 endEulerAngles, float time, AnimationAction completeEvent)
		{
			AnimRotateTo animation = new AnimRotateTo(target, startEulerAngles, endEulerAngles, time);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayRotateTo(Transform target, AnimatorMode mode, Vector3 endEulerAngles, float value, AnimationAction completeEvent)
		{
			AnimRotateTo animation = new AnimRotateTo(target, mode, endEulerAngles, value);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayRotateTo(Transform target, AnimatorMode mode, Vector3 startEulerAngles, Vector3 endEulerAngles, float value, AnimationAction completeEvent)
		{
			AnimRotateTo animation = new AnimRotateTo(target, mode, startEulerAngles, endEulerAngles, value);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		#endregion //Animation Static Methods
	}
}
