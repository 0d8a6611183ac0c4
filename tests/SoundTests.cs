// SoundMgr on the stand-in engine; the sounds (silent 8 kHz WAVs) and the SoundConfig are written to
// the output's Resources folder for each test and removed after it.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : EngineTest
{
	static void Wav(string path, float seconds)
	{
		// This writes a 44-byte PCM header and n zero sample bytes: 8000 per second, mono, 8-bit,
		// so one second is 8000 bytes. The RIFF size 36 + n counts everything after its first 8
		// bytes.
		int n = (int)(seconds * 8000);
		using (var w = new BinaryWriter(File.Create(path)))
		{
			w.Write("RIFF"u8); w.Write(36 + n); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
			// The byte rate equals the sample rate because each sample is one byte. Block align is
			// 1 and there are 8 bits per sample.
			w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8); w.Write("data"u8); w.Write(n); w.Write(new byte[n]);
		}
	}

	public SoundTests()
	{
		// The "hello_" file carries the current language in its name. Asking for
		// "TestSounds/hello" must pick it up.
		foreach (var (name, seconds) in new[] { ("beep", 1f), ("long", 2f), ("cfg", 1f), ("skip", 1f), ("hello_" + Language.currentLanguage, 0.5f) })
			Wav(Resource("TestSounds/" + name + ".wav"), seconds);
		// The config gives cfg a 0.5 s delay and skip a -0.25 delay. The test rows trace these:
		// cfg waits 0.5 s and starts at clip time 0, while skip starts at once, 0.25 s into the
		// clip.
		File.WriteAllText(Resource("SoundConfig.json"), "{\"TestSounds/cfg\": {\"volume\": 0.5, \"pan\": -1, \"delay\": 0.5}, \"TestSounds/skip\": {\"volume\": 0.8, \"pan\": 1, \"delay\": -0.25}}");
		MakeCamera();
	}

	static AudioSource[] Effects()
	{
		// These are the extra sources on the shared manager, which are the ones PlaySound adds.
		return SoundMgr.sharedSoundMgr.GetComponents<AudioSource>().Where(s => s != SoundMgr.bgSoundSource && s != SoundMgr.fgSoundSource).ToArray();
	}

	// clip: the loaded clip's name; start: the clip time when playback starts, after `wait` seconds.
	[Theory]
	[InlineData(false, "beep", "beep", 1f, 0f, 0f, 0f)]
	[InlineData(true, "hello", "hello_", 1f, 0f, 0f, 0f)]
	[InlineData(false, "cfg", "cfg", 0.5f, -1f, 0.5f, 0f)]
	[InlineData(true, "skip", "skip", 0.8f, 1f, 0f, 0.25f)]
	[InlineData(false, "none", null, 1f, 0f, 0f, 0f)]
	public void PlayFGAndBGSoundFromResourcesWithTheirConfig(bool bg, string name, string clip, float volume, float pan, float wait, float start)
	{
		var source = bg ? SoundMgr.bgSoundSource : SoundMgr.fgSoundSource;
		var played = bg ? SoundMgr.PlayBGSound("TestSounds/" + name) : SoundMgr.PlayFGSound("TestSounds/" + name);
		// A missing resource returns null and leaves the source silent.
		if (clip == null)
		{
			Assert.Null(played);
			Assert.False(source.isPlaying);
			return;
		}
		Assert.Same(source.clip, played);
		Assert.Equal(clip == "hello_" ? clip + Language.currentLanguage : clip, played.name);
		// The BG source loops and the FG source does not.
		Assert.Equal(bg, source.loop);
		Assert.Equal(volume, source.volume);
		Assert.Equal(pan, source.panStereo);
		EngineLoop.Run(wait);
		Assert.Equal(start, source.time, 2);
		if (bg) SoundMgr.StopBGSound(); else SoundMgr.StopFGSound();
		Assert.False(source.isPlaying);
	}

	[Fact]
	public void FadeBGSoundStepsTheVolumeAndANewBGSoundCancelsIt()
	{
		var source = SoundMgr.bgSoundSource;
		SoundMgr.PlayBGSound("TestSounds/long");
		// The fade moves in sixteenths, and the first step is applied at once, giving 15/16. Over
		// 0.5 s that is one step per 0.03125 s, so at 0.25 s eight steps have passed, giving 0.5.
		SoundMgr.FadeBGSound(0f, 0.5f);
		Assert.Equal(1f - 1f / 16, source.volume, 4);
		EngineLoop.Run(0.25f);
		Assert.Equal(1f - 8f / 16, source.volume, 4);
		EngineLoop.Run(0.35f);
		Assert.Equal(0f, source.volume);

		SoundMgr.FadeBGSound(0.5f, 1f);
		EngineLoop.Run(0.2f);
		// A new BG sound during a fade sets the volume back to 1, and the fade does not resume.
		SoundMgr.PlayBGSound("TestSounds/beep");
		EngineLoop.Run(1f);
		Assert.Equal(1f, source.volume);
	}

	// Each sound gets its own source, removed a second after its clip (and config delay) ends.
	[Theory]
	[InlineData("beep", null, 1f, 2f)]
	[InlineData("beep", "voice", 1f, 2f)]
	[InlineData("cfg", "voice", 0.5f, 2.5f)]
	public void PlaySoundPlaysOnItsOwnSourceUntilItIsRemoved(string name, string track, float volume, float removedAt)
	{
		SoundMgr.PlaySound("TestSounds/" + name, false, track);
		// Each PlaySound gets its own source, removed a second after clip end plus delay. beep (1
		// s) is gone by 2 s. cfg (1 s plus 0.5 delay) is gone by 2.5 s and plays at its config
		// volume.
		var source = Effects().Single();
		Assert.Equal(name, source.clip.name);
		Assert.Equal(volume, source.volume);
		Assert.Equal(track == null ? null : source, SoundMgr.GetAudioSourceFromTrack(track));
		EngineLoop.Run(removedAt - 0.1f);
		Assert.True(source != null);
		EngineLoop.Run(0.2f);
		// A destroyed component compares equal to null.
		Assert.True(source == null);
		Assert.Null(SoundMgr.GetAudioSourceFromTrack(track));
	}

	// A second sound on a busy track replaces the first; the first one's removal leaves the second alone.
	[Theory]
	[InlineData("long", 2.2f, 3.6f)]
	[InlineData("cfg", 2.2f, 3.1f)]
	public void PlayingAgainOnATrackReplacesItsSound(string second, float stillThereAt, float goneAt)
	{
		SoundMgr.PlaySound("TestSounds/beep", false, "voice");
		EngineLoop.Run(0.5f);
		// The second sound starts at 0.5 s. "long" ends at 2.5 s and is removed by 3.5 s. cfg ends
		// at 0.5 + 0.5 + 1 = 2 s and is removed by 3 s. Both are still present at 2.2 s, after
		// beep's own removal time of 2 s.
		SoundMgr.PlaySound("TestSounds/" + second, false, "voice");
		var source = SoundMgr.GetAudioSourceFromTrack("voice");
		Assert.Equal(second, source.clip.name);
		Assert.Single(Effects(), s => s.isPlaying);
		EngineLoop.Run(stillThereAt - 0.5f);
		Assert.True(source != null);
		Assert.Same(source, SoundMgr.GetAudioSourceFromTrack("voice"));
		EngineLoop.Run(goneAt - stillThereAt);
		Assert.True(source == null);
		Assert.Null(SoundMgr.GetAudioSourceFromTrack("voice"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PlaySoundAtPathLoadsTheFileAndPlaysItOnTheTrack(bool exists)
	{
		// The path is relative to persistentDataPath.
		if (exists) Wav(Path.Combine(Application.persistentDataPath, "at.wav"), 1f);
		SoundMgr.PlaySoundAtPath("at.wav", true, "music");
		// The file loads over several frames, so the test waits up to 10 s. A missing file gets
		// only 1 s and must leave no source.
		Assert.Equal(exists, EngineLoop.RunUntil(() => SoundMgr.GetAudioSourceFromTrack("music") != null, exists ? 10f : 1f));
		if (!exists) { Assert.Empty(Effects()); return; }
		var source = SoundMgr.GetAudioSourceFromTrack("music");
		// The clip is named after the file without its extension.
		Assert.Equal("at", source.clip.name);
		Assert.True(source.loop);
		Assert.True(source.isPlaying);
	}

	// After the stop the track takes a new sound (again: plain or with its config).
	[Theory]
	[InlineData("track", 2, true, "beep")]
	[InlineData("effects", 0, true, "beep")]
	[InlineData("effects", 0, true, "cfg")]
	[InlineData("all", 0, false, "cfg")]
	public void StopSoundTrackStopAllEffectSoundsAndStopAllSounds(string stop, int effectsLeft, bool bgPlays, string again)
	{
		SoundMgr.PlayBGSound("TestSounds/long");
		SoundMgr.PlayFGSound("TestSounds/long");
		SoundMgr.PlaySound("TestSounds/beep", false, "voice");
		var voice = SoundMgr.GetAudioSourceFromTrack("voice");
		// This makes two effect sources: the "voice" track and one untracked beep. StopSoundTrack
		// leaves both in place with only the untracked one playing. StopAllEffectSounds removes
		// both. StopAllSounds also halts BG and FG.
		SoundMgr.PlaySound("TestSounds/beep");
		if (stop == "track") SoundMgr.StopSoundTrack("voice");
		else if (stop == "effects") SoundMgr.StopAllEffectSounds();
		else SoundMgr.StopAllSounds();
		Assert.False(voice != null && voice.isPlaying);
		Assert.True(SoundMgr.GetAudioSourceFromTrack("voice") == null);
		Assert.Equal(effectsLeft, Effects().Length);
		Assert.Equal(effectsLeft == 2, Effects().Any(s => s.isPlaying));
		Assert.Equal(bgPlays, SoundMgr.bgSoundSource.isPlaying && SoundMgr.fgSoundSource.isPlaying);
		// In every case the freed track takes a new sound.
		SoundMgr.PlaySound("TestSounds/" + again, false, "voice");
		Assert.Equal(again, SoundMgr.GetAudioSourceFromTrack("voice").clip.name);
	}
}
