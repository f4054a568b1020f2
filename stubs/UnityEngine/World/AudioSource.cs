// Stand-in for UnityEngine's AudioSource: keeps its clip, volume and play state; no sound is made.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_Mute;
		[SerializeField] bool m_PlayOnAwake = true;
		bool m_Playing;
		bool m_Paused;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		// clips are blank placeholders of no length: only a looping source stays playing
		public bool isPlaying { get { return m_Playing && !m_Paused && m_Loop; } }

		public void Play()
		{
			if (m_Clip == null)
			{
				return;
			}
			m_Playing = true;
			m_Paused = false;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}

		public void Pause()
		{
			m_Paused = true;
		}

		public void UnPause()
		{
			m_Paused = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}
}
