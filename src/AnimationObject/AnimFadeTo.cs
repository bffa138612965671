/*
 * Fades the alpha of the materials under a transform toward a target value, one UpdateAnimation
 * call at a time. The constructors store the target, the alpha bounds and a step value. InitParams
 * then collects the materials recursively, fills in a missing start alpha and, in speed mode,
 * precomputes the per-call alpha step. UpdateAnimation writes the new alpha into each material
 * that has a _Color property and raises IsComplete when done. The static PlayFadeTo overloads
 * build an instance, optionally attach a completion callback, and register it with
 * AnimatorManager.Inst.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AnimationObject
{
	/// <summary>
	/// 道具淡入淡出动画
	/// </summary>
	public class AnimFadeTo : IAnimation
	{
		#region Constractor Methods
		
		/// <summary>
		/// With no start alpha, -1 marks it unset so that InitParams reads it from the first usable
		/// material. animMode keeps the enum's default value here, so whether value means seconds
		/// or a per-call alpha step depends on which mode that is.
		/// </summary>
		public AnimFadeTo(Transform target,
		                  float endAlpha,
		                  float value)
		{
			this.target = target;
			this.startValue = -1;
			this.endValue = endAlpha;
			this.actionValue = value;
			InitParams();
		}

		public AnimFadeTo(Transform target,
		                  float startAlpha,
		                  float endAlpha,
		                  float value)
		{
			this.target = target;
			this.startValue = startAlpha;
			this.endValue = endAlpha;
			this.actionValue = value;
			InitParams();
		}
		
		/// <summary>
		/// Under TimeAnimate, value is a duration in seconds; under SpeedAnimate, it is the alpha
		/// change applied on each update call.
		/// </summary>
		public AnimFadeTo(Transform target,
		                  AnimatorMode mode,
		                  float endAlpha,
		                  float value)
		{
			this.target = target;
			this.animMode = mode;
			this.startValue = -1;
			this.endValue = endAlpha;
			this.actionValue = value;
			InitParams();
		}

		public AnimFadeTo(Transform target,
		                  AnimatorMode mode,
		                  float startAlpha,
		                  float endAlpha,
		                  float value)
		{
			this.target = target;
			this.animMode = mode;
			this.startValue = startAlpha;
			this.endValue = endAlpha;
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

		/// <summary>
		/// The class stores this callback but never invokes it; UpdateAnimation only sets
		/// IsComplete.
		/// </summary>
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

		private List<Material> materials = new List<Material>();
		/// <summary>
		/// A negative value means unset; InitParams replaces it with a material's current alpha, or
		/// with 1.
		/// </summary>
		private float startValue;
		private float endValue;
		private float actionValue;
		private float nowTime;
		/// <summary>
		/// Absolute alpha distance to cover in SpeedAnimate; passedWay is compared against it.
		/// </summary>
		private float alphaDiff;
		/// <summary>
		/// Signed per-call step: +actionValue when fading up, -actionValue when fading down.
		/// </summary>
		private float stepAlpha;
		private float nowAlpha;
		private float passedWay;

		/**
		 * 初始化动画
		 */
		private void InitParams()
		{
			//获取目标下的所有材质

			GetMaterials(target);

			// With nothing to fade, the animation is marked complete at once and the start alpha
			// lookup is skipped.
			if (materials.Count == 0)
			{
				Debug.LogError("AnimatorManager could not find any material!", target);
				isComplete = true;
				return;
			}

			//如果没有指定起始值，获取一个当前的材质值作为起始值

			if (startValue < 0)
			{
				for (int i = 0; i < materials.Count; i++)
				{
					Material material = materials[i];

					// material.color reads the _Color property, so materials without it, and null
					// entries, are skipped here and in every update loop.
					if (material == null || !material.HasProperty("_Color"))
					{
						continue;
					}

					startValue = material.color.a;
					break;
				}

				// No material exposed _Color, so the fade starts from fully opaque.
				if (startValue < 0)
				{
					startValue = 1;
				}
			}

			if (animMode == AnimatorMode.TimeAnimate)
			{
				nowTime = 0;
			}
			else if (animMode == AnimatorMode.SpeedAnimate)
			{
				// Example: start 1, end 0 and value 0.25 give alphaDiff 1 and stepAlpha -0.25.
				alphaDiff = Mathf.Abs(endValue - startValue);
				stepAlpha = (endValue > startValue ? actionValue : -actionValue);
				nowAlpha = startValue;
				passedWay = 0;
			}
		}
		
		/**
		 * 递归获取Transform下的所有材质
		 */
		private void GetMaterials(Transform from)
		{
			if (from.renderer != null)
			{
				materials.AddRange(from.renderer.materials);
			}

			// Iterating a Transform yields its direct children, so the recursion walks the whole
			// hierarchy depth-first, taking parent materials before children's; objects without a
			// renderer add nothing but are still searched.
			foreach (Transform child in from)
			{
				GetMaterials(child);
			}
		}

		/**
		 * 更新动画
		 */
		public void UpdateAnimation()
		{
			Color c = Color.clear;
			
			if (animMode == AnimatorMode.TimeAnimate) //时间动画模式
			{
				// deltaTime makes this mode frame-rate independent: a 2 s fade at 0.5 s per frame
				// sits at fraction 0.25 after the first call.
				nowTime += Time.deltaTime;

				// Lerp clamps the fraction to 1, so nowAlpha stands at endValue, within a rounding,
				// once nowTime reaches actionValue and the time check below ends the animation.
				nowAlpha = Mathf.Lerp(startValue, endValue, nowTime / actionValue);

				for (int i = 0; i < materials.Count; i++)
				{
					Material material = materials[i];
					
					if (material == null || !material.HasProperty("_Color"))
					{
						continue;
					}

					// Color is a struct, so it is read, changed and assigned back for the material
					// to see the new alpha, with the other channels kept.
					c = material.color;
					c.a = nowAlpha;

					material.color = c;
				}

				// Completion relies on the time being up, not on an exact equality of the alpha.
				if (nowTime >= actionValue)
				{
					isComplete = true;
				}
			}
			else if (animMode == AnimatorMode.SpeedAnimate) //速度动画模式
			{
				// Speed mode advances by a fixed amount per call, not per second, so its duration
				// depends on how often UpdateAnimation runs.
				passedWay += actionValue;

				// Trace with start 1, end 0, value 0.25: calls 1 to 3 give alpha 0.75, 0.5 and
				// 0.25. On call 4, passedWay reaches 1 and alpha is set exactly to endValue, so
				// the accumulated nowAlpha never overshoots.
				if (passedWay >= alphaDiff)
				{
					for (int i = 0; i < materials.Count; i++)
					{
						Material material = materials[i];
						
						if (material == null || !material.HasProperty("_Color"))
						{
							continue;
						}
						
						c = material.color;
						c.a = endValue;

						material.color = c;
					}
					
					isComplete = true;
				}
				else
				{
					nowAlpha += stepAlpha;

					for (int i = 0; i < materials.Count; i++)
					{
						Material material = materials[i];
						
						if (material == null || !material.HasProperty("_Color"))
						{
							continue;
						}
						
						c = material.color;
						c.a = nowAlpha;

						material.color = c;
					}
				}
			}
		}

		#region Animation Static Methods
		
		/*
		 * 初始化并注册动画
		 */

		public static IAnimation PlayFadeTo(Transform target, float endAlpha, float time)
		{
			// The same instance is handed to the shared manager and returned, so the caller can
			// poll IsComplete or set EndAnimationExt.
			AnimFadeTo animation = new AnimFadeTo(target, endAlpha, time);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}

		public static IAnimation PlayFadeTo(Transform target, float startAlpha, float endAlpha, float time)
		{
			AnimFadeTo animation = new AnimFadeTo(target, startAlpha, endAlpha, time);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}

		public static IAnimation PlayFadeTo(Transform target, AnimatorMode mode, float endAlpha, float value)
		{
			AnimFadeTo animation = new AnimFadeTo(target, mode, endAlpha, value);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}

		public static IAnimation PlayFadeTo(Transform target, AnimatorMode mode, float startAlpha, float endAlpha, float value)
		{
			AnimFadeTo animation = new AnimFadeTo(target, mode, startAlpha, endAlpha, value);
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}

		public static IAnimation PlayFadeTo(Transform target, float endAlpha, float time, AnimationAction completeEvent)
		{
			AnimFadeTo animation = new AnimFadeTo(target, endAlpha, time);
			// The callback is attached before registration, so it is in place before the manager
			// ever receives the animation.
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}

		public static IAnimation PlayFadeTo(Transform target, float startAlpha, float endAlpha, float time, AnimationAction completeEvent)
		{
			AnimFadeTo animation = new AnimFadeTo(target, startAlpha, endAlpha, time);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}

		public static IAnimation PlayFadeTo(Transform target, AnimatorMode mode, float endAlpha, float value, AnimationAction completeEvent)
		{
			AnimFadeTo animation = new AnimFadeTo(target, mode, endAlpha, value);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}

		public static IAnimation PlayFadeTo(Transform target, AnimatorMode mode, float startAlpha, float endAlpha, float value, AnimationAction completeEvent)
		{
			AnimFadeTo animation = new AnimFadeTo(target, mode, startAlpha, endAlpha, value);
			animation.EndAnimation = completeEvent;
			AnimatorManager.Inst.RegisterAnimation(animation);
			return animation;
		}

		#endregion
	}
}
