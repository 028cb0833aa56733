// Stand-in for UnityEngine.AudioClip and AudioSource (silent; prints "[audio] <clip>" when a clip starts).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples;
        public int frequency;

        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only the name, sample count and frequency are kept, and no sample data is held;
            // Unity's clip also records its channel count and whether it streams.
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        private bool playing;
        private float startTime;
        private float oneShotEnd;
        private float pausedAt = -1f;

        private bool paused => pausedAt >= 0f;

        public bool isPlaying
        {
            get
            {
                if (paused)
                {
                    return false;
                }
                bool clipPlaying = playing && clip != null && (loop || Time.time - startTime < clip.length);
                return clipPlaying || Time.time < oneShotEnd;
            }
        }

        public void Play()
        {
            UnPause();
            playing = clip != null;
            startTime = Time.time;
            if (playing)
            {
                Engine.Print("[audio] " + clip.name);
            }
        }

        /// <summary>
        /// volumeScale is ignored here, since nothing is heard; in Unity it scales the source's
        /// volume for this one shot.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                return;
            }
            UnPause();
            oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
            Engine.Print("[audio] " + clip.name);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
            pausedAt = -1f;
        }

        public void Pause()
        {
            if (!paused)
            {
                pausedAt = Time.time;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                float shift = Time.time - pausedAt;
                startTime += shift;
                if (oneShotEnd > pausedAt)
                {
                    oneShotEnd += shift;
                }
                pausedAt = -1f;
            }
        }
    }
}
