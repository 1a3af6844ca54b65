// Stand-in for the Unity engine: renderers, particles and the animator, with no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Behaviour
    {
        Vector3[] positions = new Vector3[0];

        public float startWidth;
        public float endWidth;
        public bool useWorldSpace;

        public void SetPositions(Vector3[] points)
        {
            positions = (Vector3[])points.Clone();
        }

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    /// <summary>
    /// Holds bools and triggers. A trigger with a clip plays it: one step a frame, from the end of the
    /// frame in which the trigger was set. Clips stand in for the animation clips and their events.
    /// </summary>
    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Action<Animator>[] playing;
        int step;

        /// <summary>The scene's clips, by trigger name; a null step is a frame with no event.</summary>
        public Dictionary<string, Action<Animator>[]> clips = new Dictionary<string, Action<Animator>[]>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        public void SetTrigger(string name)
        {
            if (clips.TryGetValue(name, out Action<Animator>[] clip))
            {
                playing = clip;
                step = 0;
            }
        }

        internal void Step()
        {
            if (playing == null)
            {
                return;
            }
            Action<Animator> action = playing[step++];
            if (step == playing.Length)
            {
                playing = null;
            }
            action?.Invoke(this);
        }

        internal override Component Clone()
        {
            Animator copy = (Animator)base.Clone();
            copy.bools = new Dictionary<string, bool>(bools);
            return copy;
        }
    }
}
