// A small working replacement for DOTween written for this project (not the package's code).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void DOSetter<T>(T pNewValue);

    public enum Ease { Linear, OutQuad, OutBounce }

    public abstract class Tween
    {
        internal Component target;
        internal bool playing = true, killed;
        internal int loops = 1, done;
        internal Ease ease = Ease.OutQuad;

        internal virtual bool Dead => killed || ((object)target != null && target == null);
        internal abstract float Pass(float dt);
        internal abstract void Rewind();
        internal abstract void Complete();

        internal float Run(float dt)
        {
            for (int guard = 0; ; guard++)
            {
                float r = Pass(dt);
                if (r < 0f) return -1f;
                done++;
                if (loops >= 0 && done >= loops) return r;
                if (guard > 100) return -1f;
                Rewind();
                dt = r;
            }
        }

        internal void Stop(bool complete)
        {
            if (killed) return;
            if (complete) Complete();
            killed = true;
            DOTween.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly System.Action init;
        readonly System.Action<float> set;
        readonly float duration;
        float elapsed;
        bool started;

        internal Tweener(Component target, System.Action init, System.Action<float> set, float duration)
        {
            this.target = target; this.init = init; this.set = set; this.duration = duration;
        }

        void Begin()
        {
            if (started) return;
            started = true;
            init?.Invoke();
        }

        internal override float Pass(float dt)
        {
            Begin();
            elapsed += dt;
            if (elapsed >= duration) { set(1f); return elapsed - duration; }
            set(DOTween.Evaluate(ease, elapsed / duration));
            return -1f;
        }

        internal override void Rewind() { elapsed = 0f; }

        internal override void Complete() { Begin(); set(1f); }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        int index;

        internal Sequence() { }

        public Sequence Append(Tween t)
        {
            if (t == null) return this;
            DOTween.Remove(t);
            items.Add(t);
            return this;
        }

        internal override bool Dead => base.Dead || items.Exists(t => t.Dead);

        internal override float Pass(float dt)
        {
            while (index < items.Count)
            {
                float r = items[index].Run(dt);
                if (r < 0f) return -1f;
                index++;
                dt = r;
            }
            return dt;
        }

        internal override void Rewind()
        {
            index = 0;
            foreach (var t in items) { t.done = 0; t.Rewind(); }
        }

        internal override void Complete()
        {
            for (int i = index; i < items.Count; i++) items[i].Complete();
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static GameObject runner;

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new Tweener(null, null, k => setter(startValue + (endValue - startValue) * k), duration));
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T t) where T : Tween
        {
            if (runner == null)
            {
                tweens.Clear();
                runner = new GameObject("[DOTween]");
                runner.hideFlags = HideFlags.HideInHierarchy;
                Object.DontDestroyOnLoad(runner);
                runner.AddComponent<DOTweenRunner>();
            }
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static Coroutine Wait(Tween t) => runner.GetComponent<DOTweenRunner>().StartCoroutine(WaitFor(t));

        static IEnumerator WaitFor(Tween t)
        {
            while (!t.killed) yield return null;
        }

        internal static int KillTarget(Component c, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if ((object)t.target == c && !t.killed) { t.Stop(complete); n++; }
            return n;
        }

        internal static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (t.Dead) { t.Stop(false); continue; }
                if (!t.playing) continue;
                if (t.Run(dt) >= 0f) { t.killed = true; Remove(t); }
            }
        }

        internal static float Evaluate(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (t < 1f / d) return n * t * t;
                    if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                    t -= 2.625f / d; return n * t * t + 0.984375f;
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public class DOTweenRunner : MonoBehaviour
    {
        private void Update() { DOTween.Tick(Time.deltaTime); }
    }

    public static class TweenSettingsExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null) t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.Stop(complete); }
        /// <summary>Waits in a coroutine until the tween completes or is killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t) => DOTween.Wait(t);
    }

    public static class ShortcutExtensions
    {
        static float F(float a, float b, float k) => a + (b - a) * k;
        static float A(float a, float b, float k) => a + ((((b - a) % 360f) + 540f) % 360f - 180f) * k;

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
        {
            Vector3 s = default;
            return DOTween.Add(new Tweener(t, () => s = t.localPosition,
                k => t.localPosition = new Vector3(F(s.x, end.x, k), F(s.y, end.y, k), F(s.z, end.z, k)), duration));
        }

        public static Tweener DORotate(this Transform t, Vector3 end, float duration)
        {
            Vector3 s = default;
            return DOTween.Add(new Tweener(t, () => s = t.rotation.eulerAngles,
                k => t.rotation = Quaternion.Euler(A(s.x, end.x, k), A(s.y, end.y, k), A(s.z, end.z, k)), duration));
        }

        public static Tweener DORotateQuaternion(this Transform t, Quaternion end, float duration)
        {
            return t.DORotate(end.eulerAngles, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float duration)
        {
            Vector2 s = default;
            return DOTween.Add(new Tweener(t, () => s = t.sizeDelta,
                k => t.sizeDelta = new Vector2(F(s.x, end.x, k), F(s.y, end.y, k)), duration));
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration)
        {
            float s = 0f;
            return DOTween.Add(new Tweener(t, () => s = t.anchoredPosition.x, k =>
            {
                Vector2 p = t.anchoredPosition;
                p.x = F(s, end, k);
                t.anchoredPosition = p;
            }, duration));
        }

        public static Tweener DOColor(this Image t, Color end, float duration)
        {
            Color s = default;
            return DOTween.Add(new Tweener(t, () => s = t.color,
                k => t.color = new Color(F(s.r, end.r, k), F(s.g, end.g, k), F(s.b, end.b, k), F(s.a, end.a, k)), duration));
        }

        public static int DOKill(this Component c, bool complete = false) { return DOTween.KillTarget(c, complete); }
    }
}
