// Stand-in for the Unity engine (not Unity's code), written for this project from its scripts' calls:
// audio sources keep their state (clip, volume, playing, time) and play nothing.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    /// <summary>A playing source runs through its clip in real time: it loops, or stops at the end.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing, paused;
        [NonSerialized] float position, oneShotLeft;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>True while the clip plays (not paused) or a one-shot sound has not ended.</summary>
        public bool isPlaying { get { return playing && !paused || oneShotLeft > 0f; } }
        public float time { get { return position; } set { position = value; } }

        public void Play() {
            if (clip == null) return;
            playing = true;
            paused = false;
            position = 0f;
        }
        public void Stop() { playing = paused = false; position = oneShotLeft = 0f; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }
        /// <summary>A one-shot sound plays beside the clip, for the one-shot clip's length.</summary>
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) {
            if (clip != null && pitch > 0f) oneShotLeft = Math.Max(oneShotLeft, clip.length / pitch);
        }

        protected internal override void EngineUpdate() {
            oneShotLeft = Math.Max(0f, oneShotLeft - Time.unscaledDeltaTime);
            if (!playing || paused) return;
            position += Time.unscaledDeltaTime * pitch;
            float length = clip != null ? clip.length : 0f;
            if (position < length) return;
            if (loop && length > 0f) position %= length;
            else Stop();
        }
    }
}
