// Stand-in for the Unity engine, which no registry serves: only the members that the project calls,
// plus the host's part (SendMessage to deliver Awake, RunFrame to move the clock and resume coroutines).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceID;
        private int m_InstanceID = ++s_NextInstanceID;

        public string name;

        public int GetInstanceID()
        {
            return m_InstanceID;
        }
    }

    public class Transform : Object
    {
    }

    public class Component : Object
    {
        public Transform transform { get; } = new Transform();

        /// <summary>
        /// Calls the named method on this component, public or not, as the engine delivers Awake.
        /// </summary>
        public void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }

        /// <summary>
        /// The host's frame: moves the clock on by deltaTime, then resumes each coroutine that is due.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            time += deltaTime;
            MonoBehaviour.ResumeDue();
        }
    }

    public class WaitForSeconds
    {
        public readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class MonoBehaviour : Component
    {
        // Waiting coroutines with the time they wake at; yield null wakes on the next frame.
        private static List<KeyValuePair<float, IEnumerator>> s_Routines = new List<KeyValuePair<float, IEnumerator>>();

        public void StartCoroutine(IEnumerator routine)
        {
            Resume(routine);
        }
        private static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                s_Routines.Add(new KeyValuePair<float, IEnumerator>(Time.time + (wait == null ? 0f : wait.m_Seconds), routine));
            }
        }
        internal static void ResumeDue()
        {
            List<KeyValuePair<float, IEnumerator>> due = s_Routines.FindAll(r => r.Key <= Time.time);
            s_Routines.RemoveAll(r => r.Key <= Time.time);
            foreach (KeyValuePair<float, IEnumerator> routine in due)
            {
                Resume(routine.Value);
            }
        }
    }

    public class AudioClip : Object
    {
        public readonly float length;

        public AudioClip(string clipName, float clipLength)
        {
            name = clipName;
            length = clipLength;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;

        private bool m_Playing;
        private bool m_Paused;
        // Clock time at which the clip's start played; while paused, minus the time played so far.
        private float m_StartTime;

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && clip != null && Time.time - m_StartTime < clip.length; }
        }
        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
        }
        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }
        public void Pause()
        {
            if (isPlaying)
            {
                m_Paused = true;
                m_StartTime -= Time.time;
            }
        }
        public void UnPause()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_StartTime += Time.time;
            }
        }
    }
}

namespace UnityEditor
{
    public static class AssetDatabase
    {
        /// <summary>
        /// Reads the PCM WAV file at the path, relative to the current directory, into an AudioClip
        /// named after the file, whose length is the data size over the header's byte rate.
        /// </summary>
        public static T LoadAssetAtPath<T>(string path) where T : UnityEngine.Object
        {
            if (!File.Exists(path))
                return null;
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                reader.ReadBytes(12); // "RIFF", size, "WAVE"
                int byteRate = 0;
                while (true)
                {
                    string chunkID = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    if (chunkID == "data")
                        return new UnityEngine.AudioClip(Path.GetFileNameWithoutExtension(path), (float)size / byteRate) as T;
                    if (chunkID == "fmt ")
                    {
                        reader.ReadBytes(8); // format, channels, sample rate
                        byteRate = reader.ReadInt32();
                        size -= 12;
                    }
                    reader.ReadBytes(size + (size & 1));
                }
            }
        }
    }
}
