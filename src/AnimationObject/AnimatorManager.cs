/*
 * Keeps a list of running IAnimation objects, advances each once per update and drops those that
 * report completion. The single instance is made on first use of Inst, which also registers it
 * with UpdateManager so OnUpdate gets called. OnResetScene clears the list and forgets the
 * instance, so the next Inst access builds and registers a fresh one. A finished animation gets
 * its end callbacks in UnRegisterAnimation and its list slot set to null. The update loop then
 * removes the null slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using UnityObjectHelper;

namespace AnimationObject
{
    public class AnimatorManager : IUpdatable
    {
        private static AnimatorManager inst;
        public static AnimatorManager Inst
        {
            get
            {
                if (inst == null)
                {
                    inst = new AnimatorManager();
                    UpdateManager.Inst.RegisterUpdate(inst);
                }

                return inst;
            }
        }

        #region IUpdatable member

        bool updateEnabled = true;

        public void OnAwake()
        {
            
        }

        public void OnStart()
        {
            
        }

        public void OnUpdate()
        {
            
            // Count is read on every pass, so an animation registered from an end callback during
            // this loop is appended and updated in the same pass.
            for (int i = 0; i < animations.Count; i++ )
            {
                IAnimation anim = animations[i];

                if (anim == null)
                {
                    animations.RemoveAt(i);
                    // Stepping back keeps the item that moved into slot i from being skipped.
                    i--;
                    continue;
                }

                anim.UpdateAnimation();

                if (anim.IsComplete)
                {
                    UnRegisterAnimation(anim);
                }
            }
        }

        public void OnFixedUpdate()
        {
            
        }

        public void OnLateUpdate()
        {
            
        }

        public bool StatusUpdate
        {
            get { return updateEnabled; }
            set { updateEnabled = value; }
        }

        #endregion

        public void OnResetScene()
        {
            animations.Clear();

            inst = null;
        }

        #region Methods

        List<IAnimation> animations = new List<IAnimation>();

        public void RegisterAnimation(IAnimation animation)
        {
            // An animation already in the list has its end callbacks fired and its old slot
            // nulled. It is then appended again, so it is updated once and placed last.
            if (animations.Contains(animation))
            {
                UnRegisterAnimation(animation);
            }

            animations.Add(animation);
        }

        public void UnRegisterAnimation(IAnimation animation)
        {
            // EndAnimation runs before EndAnimationExt, and both run even if the animation was
            // never in the list.
            if(animation.EndAnimation != null)
            {
                animation.EndAnimation();
            }

            if (animation.EndAnimationExt != null)
            {
                animation.EndAnimationExt(animation);
            }

            // The entry is nulled, not removed, so the update loop does not skip the next item;
            // the loop drops null entries.
            int index = animations.IndexOf(animation);
            if (index >= 0)
            {
                animations[index] = null;
            }
        }

        #endregion

    }
}
