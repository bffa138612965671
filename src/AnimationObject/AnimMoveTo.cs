/*
 * Moves a transform in world space from a start position to an end position over successive
 * UpdateAnimation calls. InitParams prepares either a clock (TimeAnimate) or a fixed step vector
 * along the path (SpeedAnimate). UpdateAnimation advances it and writes target.position, setting
 * IsComplete on arrival or when the target is gone. The static PlayMoveTo overloads create an
 * instance, optionally attach a completion callback, and register it with AnimatorManager.Inst.
 */
using UnityEngine;

namespace AnimationObject
{
	/// <summary>
	/// 道具移动动画
	/// </summary>
	public class AnimMoveTo : IAnimation
	{
		#region Constractor Methods
		
		/// <summary>
		/// Without a start position, the start is the target's world position at construction, not
		/// at the first update.
		/// </summary>
		public AnimMoveTo(Transform target,
		                  Vector3 endPos,
		                  float value)
		{
			this.target = target;
			this.startVector = target.position;
			this.endVector = endPos;
			this.actionValue = value;
			InitParams();
		}
		
		public AnimMoveTo(Transform target,
		                  Vector3 startPos,
		                  Vector3 endPos,
		                  float value)
		{
			this.target = target;
			this.startVector = startPos;
			this.endVector = endPos;
			this.actionValue = value;
			InitParams();
		}
		
		/// <summary>
		/// value is seconds under TimeAnimate and world units moved per update call under
		/// SpeedAnimate.
		/// </summary>
		public AnimMoveTo(Transform target,
		                  AnimatorMode mode,
		                  Vector3 endPos,
		                  float value)
		{
			this.target = target;
			this.animMode = mode;
			this.startVector = target.position;
			this.endVector = endPos;
			this.actionValue = value;
			InitParams();
		}
		
		public AnimMoveTo(Transform target,
		                  AnimatorMode mode,
		                  Vector3 startPos,
		                  Vector3 endPos,
		                  float value)
		{
			this.target = target;
			this.animMode = mode;
			this.startVector = startPos;
			this.endVector = endPos;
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
		private Vector3 moveDirection;
		private float moveDistance;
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
				// Example: start (0,0,0), end (0,0,10) and value 3 give moveDistance 10 and
				// stepWay (0,0,3).
				moveDirection = endVector - startVector;
				moveDistance = moveDirection.magnitude;
				stepWay = moveDirection.normalized * actionValue;
				passedWay = Vector3.zero;
			}
		}
		
		/**
		 * 更新动画
		 */
		public void UpdateAnimation()
		{
			// Unity's == also reports a destroyed object as null, so a destroyed target ends the
			// animation without being touched.
			if (target == null)
			{
				isComplete = true;
				return;
			}

			if (animMode == AnimatorMode.TimeAnimate) //时间动画模式
			{
				nowTime += Time.deltaTime;

				// Lerp clamps its fraction to 1, so once nowTime reaches actionValue, nowPos is
				// exactly endVector and the check below completes the animation.
				Vector3 nowPos = Vector3.Lerp(startVector, endVector, nowTime / actionValue);
				target.position = nowPos;

				// Vector3 == compares approximately; if start and end are equal, the animation
				// completes on its first update.
				if (nowPos == endVector)
				{
					isComplete = true;
				}
			}
			else if (animMode == AnimatorMode.SpeedAnimate) //速度动画模式
			{
				// The step is fixed per call, not scaled by deltaTime, so the duration depends on
				// how often UpdateAnimation runs.
				passedWay = passedWay + stepWay;
				
				// Trace with the example above: path lengths 3, 6 and 9 place the target along the
				// way; on the fourth call 12 >= 10, and the target snaps to endVector. Equal start
				// and end give moveDistance 0, so the animation completes on the first call.
				if (passedWay.magnitude >= moveDistance)
				{
					target.position = endVector;
					
					isComplete = true;
				}
				else
				{
					// The position is rebuilt from startVector on each call rather than added to
					// the current position, so moves made by other code in between are overridden.
					target.position = startVector + passedWay;
				}
			}
		}
		
		#region Animation Static Methods
		
		/*
		 * 初始化并注册动画
		 */
		
		public static IAnimation PlayMoveTo(Transform target, Vector3 endPos, float time)
		{
			// Returns the registered instance so callers can poll IsComplete or set
			// EndAnimationExt.
			AnimMoveTo animation = new AnimMoveTo(target, endPos, time);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayMoveTo(Transform target, Vector3 startPos, Vector3 endPos, float time)
		{
			AnimMoveTo animation = new AnimMoveTo(target, startPos, endPos, time);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayMoveTo(Transform target, AnimatorMode mode, Vector3 endPos, float value)
		{
			AnimMoveTo animation = new AnimMoveTo(target, mode, endPos, value);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayMoveTo(Transform target, AnimatorMode mode, Vector3 startPos, Vector3 endPos, float value)
		{
			AnimMoveTo animation = new AnimMoveTo(target, mode, startPos, endPos, value);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayMoveTo(Transform target, Vector3 endPos, float time, AnimationAction completeEvent)
		{
			AnimMoveTo animation = new AnimMoveTo(target, endPos, time);
			// The callback is set before registration, so it is already attached when the manager
			// first receives the animation.
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayMoveTo(Transform target, Vector3 startPos, Vector3 endPos, float time, AnimationAction completeEvent)
		{
			AnimMoveTo animation = new AnimMoveTo(target, startPos, endPos, time);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayMoveTo(Transform target, AnimatorMode mode, Vector3 endPos, float value, AnimationAction completeEvent)
		{
			AnimMoveTo animation = new AnimMoveTo(target, mode, endPos, value);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayMoveTo(Transform target, AnimatorMode mode, Vector3 startPos, Vector3 endPos, float value, AnimationAction completeEvent)
		{
			AnimMoveTo animation = new AnimMoveTo(target, mode, startPos, endPos, value);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		#endregion //Animation Static Methods
	}
}
