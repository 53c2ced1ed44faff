/*
 * Tests the sound manager against real WAV files: the constructor writes them into a temporary
 * working directory so relative asset paths resolve, then wakes a new manager, which replaces the
 * static Instance. The clock and coroutine list are static and never reset, so each test measures
 * time only by the frames it runs itself.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Each test wakes a fresh manager with two pooled effect sources, as the example does, beside silent
// PCM WAV files (8000 Hz, mono, 16-bit) of known lengths.
public class SoundManagerTests
{
    private SoundManager m_Manager;

    public SoundManagerTests()
    {
        Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SoundManagerTests")).FullName);
        WriteWav("UI/click", 1f);
        WriteWav("BG/theme", 4f);
        WriteWav("Story/line", 2f);
        WriteWav("SoundEffect/hit", 0.5f);
        WriteWav("SoundEffect/boom", 1f);
        m_Manager = Program.Wake(2);
    }

    static void WriteWav(string name, float seconds)
    {
        // The byte rate is 16000 (8000 samples of 2 bytes), so the loader's data size over byte
        // rate gives back the length: 0.5 s writes 8000 bytes and loads as 0.5.
        int size = (int)(seconds * 16000);
        Directory.CreateDirectory("Assets/GameData/Sounds/" + Path.GetDirectoryName(name));
        using (BinaryWriter writer = new BinaryWriter(File.Create("Assets/GameData/Sounds/" + name + ".wav")))
        {
            writer.Write("RIFF".ToCharArray());
            writer.Write(36 + size);
            writer.Write("WAVEfmt ".ToCharArray());
            writer.Write(16);
            writer.Write(0x10001); // PCM, mono
            writer.Write(8000);
            writer.Write(16000);
            writer.Write(0x100002); // 2 bytes a frame, 16 bits
            writer.Write("data".ToCharArray());
            writer.Write(size);
            writer.Write(new byte[size]);
        }
    }

    [Fact]
    public void AwakeSetsInstanceAndTransforms()
    {
        Assert.Same(m_Manager, SoundManager.Instance);
        Assert.Same(m_Manager.m_UiAudioSource.transform, m_Manager.UIAudioTrs);
        Assert.Same(m_Manager.m_BgAudioSource.transform, m_Manager.BgAudioTrs);
        Assert.Same(m_Manager.m_StorySource.transform, m_Manager.StoryAudioTrs);
    }

    [Fact]
    public void SlidersSetVolumes()
    {
        m_Manager.ChangeUISound(0.5f);
        m_Manager.ChangeBGSound(0.3f);
        m_Manager.ChangeStorySound(0.2f);
        Assert.Equal(0.4f, m_Manager.m_UiAudioSource.volume);
        Assert.All(m_Manager.m_EffectAudioList, source => Assert.Equal(0.35f, source.volume));
        Assert.Equal(0.3f, m_Manager.m_BgAudioSource.volume);
        Assert.Equal(0.2f, m_Manager.m_StorySource.volume);
    }

    [Fact]
    public void UiSoundPlaysAndStaysCached()
    {
        m_Manager.PlayUiSound("click.wav");
        AudioClip click = m_Manager.m_UiAudioSource.clip;
        Assert.Equal("click", click.name);
        Assert.True(m_Manager.m_UiAudioSource.isPlaying);
        // An empty name leaves the loaded clip in place, and playing the same file again returns
        // the cached object rather than a new one.
        m_Manager.PlayUiSound("");
        Assert.Same(click, m_Manager.m_UiAudioSource.clip);
        m_Manager.PlayUiSound("click.wav");
        Assert.Same(click, m_Manager.m_UiAudioSource.clip);
    }

    [Fact]
    public void BgSoundArrivesOnLaterFrameAndPreviousIsDestroyed()
    {
        AudioSource bg = m_Manager.m_BgAudioSource;
        m_Manager.PlayBgSound("theme.wav");
        // The test expects no clip until a frame has run; RunFrame resumes coroutines waiting on
        // yield null.
        Assert.Null(bg.clip);
        Time.RunFrame(0.25f);
        AudioClip theme = bg.clip;
        Assert.Equal("theme", theme.name);
        Assert.True(bg.isPlaying);
        m_Manager.PlayBgSound("theme.wav");
        Assert.Null(bg.clip);
        Time.RunFrame(0.25f);
        Assert.Equal("theme", bg.clip.name);
        // A new object shows the previous clip left the cache when it was replaced, so the second
        // load read the file again.
        Assert.NotSame(theme, bg.clip);
    }

    [Fact]
    public void StorySoundPlaysClearsAndStops()
    {
        AudioSource story = m_Manager.m_StorySource;
        m_Manager.PlayStorySound("line.wav");
        Assert.Equal("line", story.clip.name);
        Assert.True(story.isPlaying);
        m_Manager.PlayStorySound("");
        Assert.Null(story.clip);
        m_Manager.PlayStorySound("line.wav");
        m_Manager.StopStorySound();
        Assert.Null(story.clip);
        Assert.False(story.isPlaying);
    }

    [Fact]
    public void EffectByGuidIsReleasedAfterItsLengthOrWhenStopped()
    {
        Assert.Equal(0.5f, m_Manager.PlayEffectSound(7, "hit.wav"));
        AudioSource source = m_Manager.m_EffectAudioList.Find(s => s.clip != null);
        AudioClip hit = source.clip;
        Assert.True(source.isPlaying);
        // The 0.5 s clip is still set after 0.25 s and cleared after its full length; the replay's
        // fresh clip shows the first left the cache.
        Time.RunFrame(0.25f);
        Assert.NotNull(source.clip);
        Time.RunFrame(0.25f);
        Assert.Null(source.clip);
        m_Manager.PlayEffectSound(7, "hit.wav");
        Assert.NotSame(hit, m_Manager.m_EffectAudioList.Find(s => s.clip != null).clip);
        m_Manager.StopEffectSound(7);
        Assert.All(m_Manager.m_EffectAudioList, s => Assert.Null(s.clip));
        // A file that does not exist plays nothing and reports a length of 0.
        Assert.Equal(0f, m_Manager.PlayEffectSound(8, "missing.wav"));
    }

    [Fact]
    public void EffectByNameIsReleasedAfterItsLength()
    {
        Assert.Equal(1f, m_Manager.PlayEffectSound("boom.wav"));
        AudioSource source = m_Manager.m_EffectAudioList.Find(s => s.clip != null);
        Assert.True(source.isPlaying);
        Time.RunFrame(1f);
        Assert.Null(source.clip);
    }

    [Fact]
    public void BusyPoolGivesTheFirstSource()
    {
        m_Manager.PlayEffectSound(1, "hit.wav");
        m_Manager.PlayEffectSound(2, "hit.wav");
        m_Manager.PlayEffectSound(3, "boom.wav");
        // With both pooled sources busy, the third effect takes source 0, replacing its clip.
        Assert.Equal("boom", m_Manager.m_EffectAudioList[0].clip.name);
        Time.RunFrame(0.5f);
        m_Manager.StopEffectSound(2);
        // Boom is 1 s long, so after 0.5 s it still plays, and stopping the second id leaves
        // source 0 alone.
        Assert.True(m_Manager.m_EffectAudioList[0].isPlaying);
    }

    [Fact]
    public void PauseHoldsEverySourceAndResumesWhereItWas()
    {
        m_Manager.PlayUiSound("click.wav");
        m_Manager.PlayStorySound("line.wav");
        Time.RunFrame(0.5f);
        m_Manager.Pause(true);
        // Trace for click, 1 s long: 0.5 s played before the pause, and the paused 4 s don't
        // count. So 0.75 s has played after the first 0.25 s frame and 1.0 s after the second,
        // where isPlaying needs less than the length and turns false.
        Time.RunFrame(4f);
        Assert.False(m_Manager.m_UiAudioSource.isPlaying);
        Assert.False(m_Manager.m_StorySource.isPlaying);
        m_Manager.Pause(false);
        Time.RunFrame(0.25f);
        Assert.True(m_Manager.m_UiAudioSource.isPlaying);
        Time.RunFrame(0.25f);
        Assert.False(m_Manager.m_UiAudioSource.isPlaying);
    }
}
