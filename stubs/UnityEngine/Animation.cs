// Stand-in for the Unity engine: Animator. Nothing is animated and no controller asset is read.
// The controller's states and transitions are editor data the repo does not hold, so the plainest
// rule stands for them: a state is on from Play(name) until the next Play, and while a bool parameter
// whose name ends with the state's name is true. A state's normalizedTime counts from when it came
// on, one unit a second of engine time at speed 1, so code that waits for a state to end goes on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1 }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> onSince = new Dictionary<string, float>();
        string played;
        float playedSince;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetBool(string name, bool value)
        {
            if (value && !(bools.TryGetValue(name, out bool was) && was)) onSince[name] = Time.time;
            bools[name] = value;
        }

        public void Play(string stateName)
        {
            played = stateName;
            playedSince = Time.time;
        }

        // Layers are not told apart: without the controller the stand-in does not know which layer a state is on.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(this); }

        internal bool StateOn(string name, out float since)
        {
            since = playedSince;
            if (played == name) return true;
            foreach (KeyValuePair<string, bool> p in bools)
                if (p.Value && p.Key.EndsWith(name, StringComparison.Ordinal)) { since = onSince[p.Key]; return true; }
            return false;
        }
    }

    // normalizedTime is that of the state last found on by IsName on this info.
    public struct AnimatorStateInfo
    {
        readonly Animator animator;
        float since;

        internal AnimatorStateInfo(Animator animator) { this.animator = animator; since = Time.time; }

        public bool IsName(string name)
        {
            if (!animator.StateOn(name, out float s)) return false;
            since = s;
            return true;
        }
        public float normalizedTime { get { return (Time.time - since) * animator.speed; } }
    }
}
