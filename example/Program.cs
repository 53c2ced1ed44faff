/*
 * Builds a manager with its audio sources filled in and wakes it, then reads commands from
 * standard input. A Frame line advances the clock in fixed steps; any other line is matched by
 * name and argument count to a public SoundManager method, which is invoked with its words
 * converted to the parameter types. After each command that succeeds, the state of every source is
 * printed; a failing command prints only its error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The engine's part: builds the sources as the inspector would, wakes the singletons, then runs the
// calls read from standard input (see README).
public static class Program
{
    const float FrameTime = 1f / 16;

    public static SoundManager Wake(int effectSources)
    {
        // The resource manager is woken first so that its Instance is set before the sound
        // manager's Awake runs.
        new ResourceManager().SendMessage("Awake");
        SoundManager manager = new SoundManager
        {
            m_UiAudioSource = new AudioSource(),
            m_BgAudioSource = new AudioSource(),
            m_StorySource = new AudioSource(),
            m_EffectAudioList = new List<AudioSource>(),
        };
        for (int i = 0; i < effectSources; i++)
        {
            manager.m_EffectAudioList.Add(new AudioSource());
        }
        // Awake comes only after the sources and the pool are assigned, matching the inspector's
        // order.
        manager.SendMessage("Awake");
        return manager;
    }

    static void Main()
    {
        SoundManager manager = Wake(3);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ');
            try
            {
                if (words[0] == "Frame")
                {
                    // Whole frames of 1/16 s run until the requested time is covered, so Frame 0.1
                    // runs two frames, 0.125 s in all.
                    for (float left = float.Parse(words[1], CultureInfo.InvariantCulture); left > 0; left -= FrameTime)
                    {
                        Time.RunFrame(FrameTime);
                    }
                }
                else
                {
                    MethodInfo method = typeof(SoundManager).GetMethods().First(m => m.Name == words[0] && m.GetParameters().Length == words.Length - 1);
                    object[] args = method.GetParameters().Select((p, i) => Convert.ChangeType(words[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                    Console.WriteLine("returned: " + (method.Invoke(manager, args) ?? "nothing"));
                }
            }
            catch (Exception e)
            {
                // Errors thrown inside the invoked method arrive wrapped, so the inner message is
                // shown; continue skips the state printout.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                continue;
            }
            Print("UI", manager.m_UiAudioSource);
            Print("BG", manager.m_BgAudioSource);
            Print("Story", manager.m_StorySource);
            for (int i = 0; i < manager.m_EffectAudioList.Count; i++)
            {
                Print("Effect" + i, manager.m_EffectAudioList[i]);
            }
        }
    }

    static void Print(string label, AudioSource source)
    {
        Console.WriteLine("  {0}: {1}, volume {2}, {3}", label, source.clip == null ? "none" : source.clip.name,
            source.volume.ToString(CultureInfo.InvariantCulture), source.isPlaying ? "playing" : "not playing");
    }
}
