// Stand-in for DOTween (DG.Tweening, Pro components, TMP module): tweens advanced each frame by a hidden runner.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // How a value tween moves from its start to its end value at eased progress t (0..1, may overshoot).
    public delegate T ValueOptions<T>(T startValue, T endValue, float t);
}

namespace DG.Tweening
{
    using DG.Tweening.Plugins.Options;

    public delegate void TweenCallback();

    /// <summary>
    /// Only four eases exist in this stub, while DOTween's Ease enum offers many more.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        InOutSine,
        OutQuad
    }

    public abstract class Tween
    {
        public int intId = -999;

        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal Ease easeType;
        internal AnimationCurve easeCurve;
        internal TweenCallback onComplete;
        internal bool started;
        internal bool killed;

        internal abstract void Startup();

        internal abstract void Apply(float t);

        internal float Evaluate(float linear)
        {
            if (easeCurve != null)
            {
                return easeCurve.Evaluate(linear);
            }
            switch (easeType)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(linear * Math.PI / 2.0);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * linear) - 1f);
                case Ease.OutQuad:
                    return -linear * (linear - 2f);
                default:
                    return linear;
            }
        }

        // Advances by dt seconds; returns true once the tween has finished.
        internal bool Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            float position = elapsed - delay;
            if (duration <= 0f || position >= duration)
            {
                Apply(Evaluate(1f));
                return true;
            }
            Apply(Evaluate(position / duration));
            return false;
        }

        internal void Finish()
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            Apply(Evaluate(1f));
        }
    }

    public class Tweener : Tween
    {
        internal Tweener()
        {
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float t)
        {
        }
    }

    /// <summary>
    /// Startup and Apply are empty and nothing can be added to it, so a Sequence here moves
    /// nothing; in DOTween a sequence plays the tweens appended or joined to it.
    /// </summary>
    public sealed class Sequence : Tween
    {
        internal Sequence()
        {
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float t)
        {
        }
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly T endValue;
        private readonly ValueOptions<T> options;
        private T startValue;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, ValueOptions<T> options)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.options = options;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void Apply(float t)
        {
            setter(options(startValue, endValue, t));
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        private static TweenRunner instance;
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static Tween[] Snapshot()
        {
            return tweens.ToArray();
        }

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                instance = go.AddComponent<TweenRunner>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tween.killed = true;
            tweens.Remove(tween);
        }

        internal static bool TargetDestroyed(Tween tween)
        {
            return tween.target is UnityEngine.Object unityTarget && unityTarget == null;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween tween in Snapshot())
            {
                if (tween.killed)
                {
                    continue;
                }
                if (TargetDestroyed(tween))
                {
                    Remove(tween);
                    continue;
                }
                bool done;
                try
                {
                    done = tween.Advance(dt);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: tween killed after an error in its setter: " + e.Message);
                    Remove(tween);
                    continue;
                }
                if (done && !tween.killed)
                {
                    Remove(tween);
                    try
                    {
                        tween.onComplete?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Create(null, getter, setter, endValue, duration, Lerp);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Create(null, getter, setter, endValue, duration, Lerp);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Create(null, getter, setter, endValue, duration, Lerp);
        }

        // An int matches the tweens with that intId (-999 = every tween never given one); anything else matches by target.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in TweenRunner.Snapshot())
            {
                bool match = targetOrId is int intId ? tween.intId == intId : tween.target != null && tween.target.Equals(targetOrId);
                if (match && !tween.killed)
                {
                    KillTween(tween, complete);
                    count++;
                }
            }
            return count;
        }

        internal static void KillTween(Tween tween, bool complete)
        {
            TweenRunner.Remove(tween);
            if (complete && !TweenRunner.TargetDestroyed(tween))
            {
                tween.Finish();
                tween.onComplete?.Invoke();
            }
        }

        internal static Tweener Create<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, ValueOptions<T> options)
        {
            ValueTweener<T> tween = new ValueTweener<T>(getter, setter, endValue, options);
            tween.target = target;
            tween.duration = duration;
            tween.easeType = defaultEaseType;
            TweenRunner.Add(tween);
            return tween;
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Create(target, () => target.localScale, x => target.localScale = x, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Create(target, () => target.position, x => target.position = x, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Create(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, DOTween.Lerp);
        }

        // Swings around the start scale by punch, vibrato times, dying down and ending where it began.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato)
        {
            int swings = Math.Max(vibrato, 1);
            return DOTween.Create(target, () => target.localScale, x => target.localScale = x, punch, duration,
                (start, amount, t) => DOTween.Lerp(start, new Vector3(start.x + amount.x, start.y + amount.y, start.z + amount.z),
                    (float)Math.Sin(t * Math.PI * swings) * (1f - t))).SetEase(Ease.Linear);
        }

        // Shakes the scale by up to strength on every axis (without randomness), back to the start scale.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            int swings = Math.Max(vibrato, 1);
            return DOTween.Create(target, () => target.localScale, x => target.localScale = x, Vector3.zero, duration,
                (start, unused, t) =>
                {
                    float offset = t >= 1f ? 0f : strength * (float)Math.Sin(t * Math.PI * 2.0 * swings) * (fadeOut ? 1f - t : 1f);
                    return new Vector3(start.x + offset, start.y + offset, start.z + offset);
                }).SetEase(Ease.Linear);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return DOTween.Create(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return DOTween.Create(target, () => target.color, x => target.color = x, endValue, duration, DOTween.Lerp);
        }

        // Types endValue over the current text, left to right.
        public static Tweener DOText(this TMP_Text target, string endValue, float duration)
        {
            return DOTween.Create(target, () => target.text, x => target.text = x, endValue, duration,
                (start, end, t) =>
                {
                    start = start ?? "";
                    end = end ?? "";
                    int length = Math.Min(end.Length, Math.Max(0, (int)Math.Round(end.Length * t)));
                    return end.Substring(0, length) + (start.Length > length ? start.Substring(length) : "");
                });
        }

        public static int DOKill(this Component target, bool complete)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOComplete(this Component target)
        {
            int count = 0;
            foreach (Tween tween in TweenRunner.Snapshot())
            {
                if (ReferenceEquals(tween.target, target) && !tween.killed)
                {
                    DOTween.KillTween(tween, true);
                    count++;
                }
            }
            return count;
        }
    }

    // A tween set up in the scene: here it only runs for duration seconds and then raises onComplete.
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public float duration = 1f;
        public UnityEvent onComplete = new UnityEvent();

        private Tweener tween;

        public bool isPlaying
        {
            get { return tween != null && !tween.killed; }
        }

        public void DORestart()
        {
            DORestart(false);
        }

        /// <summary>
        /// fromHere is ignored: every call starts a fresh timer of duration seconds. In DOTween the
        /// flag makes the animation re-evaluate its start and end values from the target's current
        /// state.
        /// </summary>
        public void DORestart(bool fromHere)
        {
            DOPause();
            Tweener created = DOTween.Create<float>(this, () => 0f, x => { }, 1f, duration, DOTween.Lerp);
            created.OnComplete(() =>
            {
                tween = null;
                onComplete.Invoke();
            });
            tween = created;
        }

        /// <summary>
        /// DOTween's DORewind sends the animation back to its start state. This stub only drops the
        /// running timer, so nothing is reset and onComplete is not raised.
        /// </summary>
        public void DORewind()
        {
            DOPause();
        }

        /// <summary>
        /// In DOTween a paused tween stays alive and can be resumed where it stopped. This stub
        /// removes the timer from the runner, so it cannot resume, and the next DORestart begins
        /// from zero.
        /// </summary>
        public void DOPause()
        {
            if (tween != null)
            {
                TweenRunner.Remove(tween);
                tween = null;
            }
        }
    }

    public class DOTweenAnimation : ABSAnimationComponent
    {
    }

    public class DOTweenPath : ABSAnimationComponent
    {
    }
}
