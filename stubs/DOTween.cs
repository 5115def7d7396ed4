// A small working replacement for DOTween, not served here: DOTween.To for floats and DOVirtual.DelayedCall,
// advanced by the Unity stand-in's frames and dropped when a scene loads.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening.Core {

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening {

    public delegate void TweenCallback();

    public static class DOTween {

        // Each tween takes the time gone by and says whether it is over.
        internal static readonly List<Func<float, bool>> tweens = new List<Func<float, bool>>();

        /// <summary>
        /// Eases linearly, unlike DOTween, whose default ease is OutQuad; it also returns nothing
        /// rather than the tween.
        /// </summary>
        public static void To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
            float startValue = 0, elapsed = 0;
            tweens.Add(deltaTime => {
                startValue = elapsed == 0 ? getter() : startValue;
                elapsed += deltaTime;
                setter(elapsed >= duration ? endValue : startValue + (endValue - startValue) * elapsed / duration);
                return elapsed >= duration;
            });
        }

        internal static void Step(float deltaTime) {
            foreach (var tween in tweens.ToArray()) {
                if (tween(deltaTime)) {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class DOVirtual {

        public static void DelayedCall(float delay, TweenCallback callback) {
            float elapsed = 0;
            DOTween.tweens.Add(deltaTime => {
                elapsed += deltaTime;
                if (elapsed >= delay) {
                    callback();
                }
                return elapsed >= delay;
            });
        }
    }
}
