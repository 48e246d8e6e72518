/*
 * Finds a clip in Clips by name, plays it through M_Animancer and keeps it as NowClip for
 * GetAnimationName. Awake plays Clips[0], so both fields must be filled before it runs.
 */
using System.Collections.Generic;
using Animancer;
using UnityEngine;

/// <summary>
/// The chaser's clips, played by name through Animancer. The first clip plays on waking.
/// </summary>
public class AnimationCollictiones : MonoBehaviour
{
    [SerializeField] private AnimancerComponent M_Animancer;
    [SerializeField] private List<AnimationClip> Clips = new List<AnimationClip>();
    private AnimationClip NowClip;
    private void Awake()
    {
        GotoAnimtion(Clips[0].name);
    }
    public void GotoAnimtion(string name)
    {
        NowClip = Clips.Find(i => i.name == name);
        M_Animancer.Play(NowClip);
    }
    public void GotoAnimtion(string name, float fade, FadeMode mode, System.Action onEnd)
    {
        NowClip = Clips.Find(i => i.name == name);
        // onEnd goes on the state that this Play returns.
        M_Animancer.Play(NowClip, fade, mode).Events.OnEnd = onEnd;
    }
    public string GetAnimationName() => NowClip.name;
}
