// Stand-in for Unity's engine: AudioSource (silent; tracks play state against the clock).
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip m_clip;
		float m_volume = 1f;
		bool m_loop;
		[NonSerialized] bool m_playing;
		[NonSerialized] double m_endTime;

		public AudioClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		public float volume
		{
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01(value); }
		}

		public bool loop
		{
			get { return m_loop; }
			set { m_loop = value; }
		}

		public bool isPlaying
		{
			get
			{
				if (m_playing && !m_loop && Time.s_time >= m_endTime)
					m_playing = false;
				return m_playing;
			}
		}

		public void Play()
		{
			if (!m_live || m_clip == null)
				return;
			m_playing = true;
			m_endTime = Time.s_time + m_clip.length;
		}

		public void Pause()
		{
			// Same as Stop here; Unity keeps the playback position so UnPause can resume it.
			m_playing = false;
		}

		public void Stop()
		{
			m_playing = false;
		}

		internal override void OnEngineDisable()
		{
			m_playing = false;
		}
	}
}
