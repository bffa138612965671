/*
 * Moves a transform through a sequence of world positions, one segment at a time. InitParams loads
 * the segment that starts at pointId and then advances pointId, so after each call pointId indexes
 * the current segment's end point. UpdateAnimation moves along that segment. When it reaches the
 * end, it either finishes at the last point or calls InitParams again with the overshoot, so the
 * next segment starts where the excess time or distance leaves off.
 */
using UnityEngine;

namespace AnimationObject
{
	/// <summary>
	/// 道具连续移动动画
	/// </summary>
	public class AnimMoveToPath : IAnimation
	{
		#region Constractor Methods
		
		/*
		 * 如果points数小于2，就默认添加一个当前位置为起点
		 */
		
		public AnimMoveToPath(Transform target,
		                      Vector3[] points,
		                      float value)
		{
			// A single point becomes a two-point path from the target's current position; at least
			// one point is required because points[0] is read.
			if (points.Length < 2)
			{
				points = new Vector3[2]{target.position, points[0]};
			}

			this.target = target;
			this.points = points;
			this.actionValue = value;
			InitParams(0);
		}
		
		public AnimMoveToPath(Transform target,
		                      AnimatorMode mode,
		                      Vector3[] points,
		                      float value)
		{
			if (points.Length < 2)
			{
				points = new Vector3[2]{target.position, points[0]};
			}

			this.target = target;
			this.animMode = mode;
			this.points = points;
			this.actionValue = value;
			InitParams(0);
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

		private Vector3[] points;
		private float actionValue;
		private int pointId = 0;

		private Vector3 startVector;
		private Vector3 endVector;
		private float nowTime;
		private float stateTime;
		private Vector3 moveDirection;
		private float moveDistance;
		private Vector3 stepWay;
		private Vector3 passedWay;
		
		/**
		 * 初始化动画
		 */
		private void InitParams(float valueOffset)
		{
			startVector = points[pointId];
			endVector = points[pointId + 1];
			moveDirection = endVector - startVector;
			moveDistance = moveDirection.magnitude;
			
			if (animMode == AnimatorMode.TimeAnimate)
			{
				nowTime = valueOffset;
				// Time mode gives each segment an equal share of the total, whatever its length: 3
				// points and value 4 give 2 s per segment.
				stateTime = actionValue / (points.Length - 1);
				stepWay = moveDirection.normalized;
				passedWay = moveDirection.normalized * valueOffset;
			}
			else if (animMode == AnimatorMode.SpeedAnimate)
			{
				// Speed mode moves actionValue world units per update call along the current
				// segment.
				stepWay = moveDirection.normalized * actionValue;
				passedWay = moveDirection.normalized * valueOffset;
			}

			pointId ++;
		}
		
		/**
		 * 更新动画
		 */
		public void UpdateAnimation()
		{
			if (target == null)
			{
				isComplete = true;
				return;
			}
			
			if (animMode == AnimatorMode.TimeAnimate) //时间动画模式
			{
				nowTime += Time.deltaTime;
				// The segment fraction nowTime / stateTime scales the whole segment vector; the
				// result is used below only while the fraction is under 1.
				passedWay = moveDirection * (nowTime / stateTime);

				if (nowTime >= stateTime)
				{
					target.position = endVector;
					
					// Reaching the last index ends the path; the target has already been placed
					// exactly on that point.
					if (pointId == points.Length - 1)
					{
						isComplete = true;
					}
					else
					{
						// Carries the excess time into the next segment: with stateTime 2, a
						// nowTime of 2.1 starts the next segment at 0.1, which keeps the total
						// duration from drifting.
						InitParams(nowTime - stateTime);
					}
				}
				else
				{
					target.position = startVector + passedWay;
				}
			}
			else if (animMode == AnimatorMode.SpeedAnimate) //速度动画模式
			{
				passedWay = passedWay + stepWay;
				
				// A zero-length segment from repeated points has moveDistance 0 and completes on
				// its first call.
				if (passedWay.magnitude >= moveDistance)
				{
					target.position = endVector;
					
					if (pointId == points.Length - 1)
					{
						isComplete = true;
					}
					else
					{
						// Carries the overshoot distance: value 3 on a 5-unit segment reaches 6
						// and snaps to the corner. The next segment then starts 1 unit in and
						// reaches 4 on the following call.
						InitParams(passedWay.magnitude - moveDistance);
					}
				}
				else
				{
					target.position = startVector + passedWay;
				}
			}
		}
		
		#region Animation Static Methods
		
		/*
		 * 初始化并注册动画
		 */
		
		public static IAnimation PlayMoveToPath(Transform target, Vector3[] points, float time)
		{
			AnimMoveToPath animation = new AnimMoveToPath(target, points, time);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayMoveToPath(Transform target, AnimatorMode mode, Vector3[] points, float value)
		{
			AnimMoveToPath animation = new AnimMoveToPath(target, mode, points, value);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayMoveToPath(Transform target, Vector3[] points, float time, AnimationAction completeEvent)
		{
			AnimMoveToPath animation = new AnimMoveToPath(target, points, time);
			// The callback is attached before registration, so it is present when the manager
			// first receives the animation.
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		public static IAnimation PlayMoveToPath(Transform target, AnimatorMode mode, Vector3[] points, float value, AnimationAction completeEvent)
		{
			AnimMoveToPath animation = new AnimMoveToPath(target, mode, points, value);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}
		
		#endregion //Animation Static Methods
	}
}
