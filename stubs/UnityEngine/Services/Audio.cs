// Stand-ins for UnityEngine.AudioClip (length read from the file's header), AudioSource (playback as state
// on the frame loop's game time; no sound output) and AudioListener.
using System;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		int _samples, _channels = 1, _frequency = 44100;
		public int samples { get { return _samples; } }
		public int channels { get { return _channels; } }
		public int frequency { get { return _frequency; } }
		public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, _samples = lengthSamples, _channels = channels, _frequency = frequency };
		}

		// A clip from a .wav (RIFF header), .ogg (Vorbis header and last page's granule) or .mp3 (128 kbit/s estimate) file.
		internal static AudioClip FromFile(string name, byte[] d, string ext)
		{
			try
			{
				if (ext == ".mp3") return Create(name, (int)(d.LongLength * 8 * 44100 / 128000), 2, 44100, false);
				if (ext == ".ogg")
				{
					int id = IndexOf(d, "\u0001vorbis", 0);
					int last = d.Length - 4;
					while (last >= 0 && IndexOf(d, "OggS", last) != last) last--;
					if (id < 0 || last < 0) throw new FormatException("no Vorbis stream");
					return Create(name, (int)BitConverter.ToInt64(d, last + 6), d[id + 11], BitConverter.ToInt32(d, id + 12), false);
				}
				if (IndexOf(d, "RIFF", 0) != 0 || IndexOf(d, "WAVE", 8) != 8) throw new FormatException("not a RIFF WAVE file");
				int channels = 0, rate = 0, bits = 0;
				for (int p = 12; p + 8 <= d.Length; p += 8 + ((BitConverter.ToInt32(d, p + 4) + 1) & ~1))
				{
					int size = BitConverter.ToInt32(d, p + 4);
					if (IndexOf(d, "fmt ", p) == p) { channels = BitConverter.ToInt16(d, p + 10); rate = BitConverter.ToInt32(d, p + 12); bits = BitConverter.ToInt16(d, p + 22); }
					else if (IndexOf(d, "data", p) == p && channels > 0 && bits > 0)
						return Create(name, Math.Min(size, d.Length - p - 8) / (channels * ((bits + 7) / 8)), channels, rate, false);
				}
				throw new FormatException("no fmt/data chunk");
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException)
			{
				Debug.LogError("AudioClip '" + name + "': can't read " + ext + " data (" + e.Message + ")");
				return null;
			}
		}

		static int IndexOf(byte[] d, string s, int from)
		{
			var b = Encoding.ASCII.GetBytes(s);
			for (int i = from; i + b.Length <= d.Length; i++)
			{
				int k = 0;
				while (k < b.Length && d[i + k] == b[k]) k++;
				if (k == b.Length) return i;
			}
			return -1;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, panStereo, spatialBlend, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f;
		public bool loop, mute, playOnAwake = true;
		public int priority = 128;
		// Playback: from `offset` seconds into the clip at game time `startTime` (later than now while delayed).
		[NonSerialized] bool playing, paused;
		[NonSerialized] float startTime, offset, oneShotEnd = -1f;

		float Position() { return paused ? offset : offset + Mathf.Max(0f, Time.time - startTime) * pitch; }
		bool Finished() { return clip == null || (!loop && Position() >= clip.length); }

		public bool isPlaying
		{
			get { return isActiveAndEnabled && ((playing && !paused && !Finished()) || Time.time < oneShotEnd); }
		}
		public float time
		{
			get
			{
				if (!playing || Finished()) return playing ? 0f : offset;
				return loop && clip.length > 0 ? Position() % clip.length : Position();
			}
			set
			{
				if (playing && !paused) startTime = Mathf.Max(Time.time, startTime);
				offset = value;
			}
		}

		public void Play()
		{
			playing = true; paused = false; offset = 0f; startTime = Time.time;
		}
		public void PlayDelayed(float delay) { Play(); startTime = Time.time + Mathf.Max(0f, delay); }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
		}
		public void Stop() { playing = false; paused = false; offset = 0f; oneShotEnd = -1f; }
		public void Pause() { if (playing && !paused) { offset = Position(); paused = true; } }
		public void UnPause() { if (paused) { paused = false; startTime = Time.time; } }

		internal override void OnBecameActive() { if (playOnAwake && clip != null) Play(); }
		internal override void OnBecameInactive() { Stop(); }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
