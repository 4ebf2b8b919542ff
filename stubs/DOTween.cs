// Stand-in for DOTween: a plain replacement, written from what src/ calls. A Sequence plays by
// itself and is advanced once a frame by the engine stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, InSine }

    public class Tween
    {
        internal float start;
        internal readonly float duration;
        readonly Func<Action<float>> begin;
        Action<float> apply;
        Ease ease = Ease.OutQuad;
        bool done;

        /// <summary>
        /// begin runs when the tween starts, reads the value that stands then and returns what
        /// sets the value for an eased progress from 0 to 1.
        /// </summary>
        internal Tween(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        internal void Seek(float time)
        {
            if (time < start || done) return;
            apply ??= begin();
            float k = duration <= 0 ? 1 : Math.Min(1, (time - start) / duration);
            done = k >= 1;
            apply(ease == Ease.InSine ? 1 - (float)Math.Cos(k * Math.PI / 2) : k * (2 - k));
        }
    }

    public class Sequence
    {
        readonly List<Tween> tweens = new List<Tween>();
        float end, lastStart;
        float time;

        public Sequence Append(Tween tween)
        {
            lastStart = end;
            return Join(tween);
        }

        public Sequence Join(Tween tween)
        {
            tween.start = lastStart;
            end = Math.Max(end, lastStart + tween.duration);
            tweens.Add(tween);
            return this;
        }

        internal bool Step(float deltaTime)
        {
            time += deltaTime;
            foreach (var tween in tweens) tween.Seek(time);
            return time >= end;
        }
    }

    public static class DOTween
    {
        static readonly List<Sequence> playing = new List<Sequence>();

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            playing.Add(sequence);
            return sequence;
        }

        internal static void Step(float deltaTime) => playing.RemoveAll(s => s.Step(deltaTime));
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// A tween made here plays only once it is put into a Sequence, which the engine steps.
        /// DOTween itself starts a standalone tween on its own by default.
        /// </summary>
        public static Tween DOScale(this Transform target, float endValue, float duration) =>
            new Tween(duration, () => { var from = target.localScale; return k => target.localScale = from + (Vector3.one * endValue - from) * k; });

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tween(duration, () => { var from = target.alpha; return k => target.alpha = from + (endValue - from) * k; });
    }
}
