// Stand-ins for UnityEngine.AudioClip (length read from the file's header), AudioSource (playback as state
// on the frame loop's game time; no sound output) and AudioListener.
using System;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		int _samples, _frequency = 44100;
		public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }

		/// <summary>
		/// Only the name, sample count and frequency are kept; channels and stream are ignored in
		/// this stub, unlike Unity, whose clip reports its channel count.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
		}

		// A clip from a .wav file (RIFF header).
		internal static AudioClip FromFile(string name, byte[] d)
		{
			try
			{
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
				Debug.LogError("AudioClip '" + name + "': can't read .wav data (" + e.Message + ")");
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
		public float volume = 1f, pitch = 1f, panStereo;
		public bool loop, playOnAwake = true;
		// Playback: from `offset` seconds into the clip at game time `startTime` (later than now while delayed).
		[NonSerialized] bool playing;
		[NonSerialized] float startTime, offset;

		float Position() { return offset + Mathf.Max(0f, Time.time - startTime) * pitch; }
		bool Finished() { return clip == null || (!loop && Position() >= clip.length); }

		public bool isPlaying
		{
			get { return isActiveAndEnabled && playing && !Finished(); }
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
				if (playing) startTime = Mathf.Max(Time.time, startTime);
				offset = value;
			}
		}

		public void Play()
		{
			playing = true; offset = 0f; startTime = Time.time;
		}
		public void PlayDelayed(float delay) { Play(); startTime = Time.time + Mathf.Max(0f, delay); }
		public void Stop() { playing = false; offset = 0f; }

		internal override void OnBecameActive() { if (playOnAwake && clip != null) Play(); }
		internal override void OnBecameInactive() { Stop(); }
	}

	public class AudioListener : Behaviour { }
}
