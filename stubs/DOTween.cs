// Stand-in for DOTween (DG.Tweening): a small tween engine that the host's frame step advances.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, Linear, InOutSine }

    public class Tween
    {
        internal static List<Tween> running = new List<Tween>();
        private readonly float from, to, duration;
        private readonly Action<float> setter;
        private float elapsed;
        private Ease ease = Ease.OutQuad;
        private Action onUpdate, onComplete;

        internal Tween(float from, float to, Action<float> setter, float duration)
        {
            this.from = from; this.to = to; this.setter = setter; this.duration = duration;
            running.Add(this);
        }

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween OnUpdate(Action action) { onUpdate = action; return this; }
        public Tween OnComplete(Action action) { onComplete = action; return this; }

        internal static void Step(float dt)
        {
            foreach (var t in running.ToArray())
            {
                t.elapsed += dt;
                float p = Math.Min(1, t.elapsed / t.duration);
                float e = t.ease == Ease.Linear ? p : t.ease == Ease.InOutSine ? (1 - MathF.Cos(MathF.PI * p)) / 2 : 1 - (1 - p) * (1 - p);
                t.setter(t.from + (t.to - t.from) * e);
                t.onUpdate?.Invoke();
                if (p < 1) continue;
                running.Remove(t);
                t.onComplete?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) => new Tween(getter(), endValue, setter, duration);
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 start = t.position;
            return new Tween(0, 1, p => t.position = Vector3.Lerp(start, endValue, p), duration);
        }

        public static Tween DOMoveX(this Transform t, float endValue, float duration) =>
            new Tween(t.position.x, endValue, x => t.position = new Vector3(x, t.position.y, t.position.z), duration);

        public static Tween DOMoveY(this Transform t, float endValue, float duration) =>
            new Tween(t.position.y, endValue, y => t.position = new Vector3(t.position.x, y, t.position.z), duration);

        public static Tween DORotate(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 start = t.eulerAngles;
            // This stub lerps each Euler angle straight from start to end, so 350 to 10 turns back
            // through 180. DOTween's default RotateMode.Fast takes the shortest way.
            return new Tween(0, 1, p => t.eulerAngles = Vector3.Lerp(start, endValue, p), duration);
        }
    }
}
