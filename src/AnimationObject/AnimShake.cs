/*
 * Shakes a Transform around a fixed center for a set time and returns it to the center at the end.
 * The shake width shrinks in a straight line to zero over that time. The static PlayShake calls
 * build an AnimShake and register it with AnimatorManager. That manager calls UpdateAnimation once
 * per update until IsComplete turns true, and then fires the end callbacks. The center is the
 * target's position when the shake is built, and locked axes stay at the center's value.
 */
using System;

using UnityEngine;

namespace AnimationObject
{
    public class AnimShake : IAnimation
    {
        Transform target;
        AnimatorMode animMode;
        bool isComplete;

        AnimationAction endAnimation;
        AnimationAction<IAnimation> endAnimationExt;

        float amount;

        AxisLocked axisLocked;

        float actionValue;
        /// <summary>
        /// Public, so the center can be moved while the shake runs; every frame places the target
        /// relative to it.
        /// </summary>
        public Vector3 ShakeCenter;
        float nowTime;


        public AnimShake(Transform target, float amount, float time)
        {
            this.target = target;
            this.amount = amount;
            this.axisLocked = new AxisLocked();
            this.ShakeCenter = target.position;
            this.actionValue = time;
            InitParams();
        }

        public AnimShake(Transform target, float amount ,float time, AxisLocked axisLocked)
        {
            this.target = target;
            this.amount = amount;
            this.axisLocked = axisLocked;
            this.ShakeCenter = target.position;
            this.actionValue = time;
            InitParams();
        }

        #region Properties
        public Transform Target
        {
            get { return target; }
        }

        public AnimatorMode AnimMode
        {
            get { return animMode; }
        }

        public bool IsComplete
        {
            get { return isComplete; }
        }

        public AnimationAction EndAnimation
        {
            get { return endAnimation; }
            set { endAnimation = value; }
        }

        public AnimationAction<IAnimation> EndAnimationExt
        {
            get { return endAnimationExt; }
            set { endAnimationExt = value; }
        }
        #endregion
        #region Methods
        void InitParams()
        {
            nowTime = 0;
        }

        public void UpdateAnimation()
        {
            if (target == null)
            {
                isComplete = true;
                return;
            }

            nowTime += Time.deltaTime;
            // Fraction of the time still left, used as the shake width. With time 0.5 and amount
            // 0.2, after 0.25 s actionPer is 0.5, so each unlocked axis moves up to ±0.1 from the
            // center.
            float actionPer = 1 - nowTime / actionValue;

            // A time of zero or less ends on the first update, before any random offset is used.
            if (nowTime >= actionValue)
            {
                target.position = ShakeCenter;
                isComplete = true;
                return;
            }

            // Each frame's offset is drawn fresh from the center rather than added to last frame's
            // position, so the shake does not drift away.
            Vector3 movVector = ShakeCenter;

            if (!axisLocked.X)
            {
                movVector.x += UnityEngine.Random.Range(-actionPer, actionPer) * amount;
            }
            if (!axisLocked.Y)
            {
                movVector.y += UnityEngine.Random.Range(-actionPer, actionPer) * amount;
            }
            if (!axisLocked.Z)
            {
                movVector.z += UnityEngine.Random.Range(-actionPer, actionPer) * amount;
            }

            target.position = movVector;
        }
        #endregion

        #region Static Call Methods


        /// <summary>
        /// Returns the animation so the caller can set EndAnimation or EndAnimationExt. These run
        /// when the manager unregisters the shake after it completes.
        /// </summary>
        public static IAnimation PlayShake(Transform target, float amount, float time)
        {
            AnimShake newAnim = new AnimShake(target, amount, time);
            AnimatorManager.Inst.RegisterAnimation(newAnim);
            return newAnim;
        }

        public static IAnimation PlayShake(Transform target, float amount, float time, AxisLocked axisLocked)
        {
            AnimShake newAnim = new AnimShake(target, amount, time, axisLocked);
            AnimatorManager.Inst.RegisterAnimation(newAnim);
            return newAnim;
        }


        #endregion
    }
}
