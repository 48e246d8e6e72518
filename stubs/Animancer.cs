// Stand-in for the Animancer plug-in: plays clips on the host's frames and keeps each state's time;
// Events.OnEnd fires once when the clip's length has played. Nothing is drawn.
using System;
using UnityEngine;

namespace Animancer
{
    public enum FadeMode { FromStart }

    public class AnimancerEvent
    {
        public class Sequence { public Action OnEnd; }
    }

    public class AnimancerState
    {
        public AnimationClip Clip;
        public float Time;
        public AnimancerEvent.Sequence Events = new AnimancerEvent.Sequence();
    }

    public class AnimancerComponent : MonoBehaviour
    {
        private AnimancerState current;

        /// <summary>A clip that is already playing keeps its time; playing clears the state's events.</summary>
        public AnimancerState Play(AnimationClip clip)
        {
            if (current == null || current.Clip != clip) current = new AnimancerState { Clip = clip };
            current.Events.OnEnd = null;
            return current;
        }

        public AnimancerState Play(AnimationClip clip, float fadeDuration, FadeMode mode)
        {
            AnimancerState state = Play(clip);
            state.Time = 0;
            return state;
        }

        private void Update()
        {
            if (current == null) return;
            float before = current.Time;
            current.Time += UnityEngine.Time.deltaTime;
            if (before < current.Clip.length && current.Time >= current.Clip.length) current.Events.OnEnd?.Invoke();
        }
    }
}
