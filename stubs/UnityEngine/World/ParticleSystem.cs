// Stand-in for UnityEngine's ParticleSystem: keeps whether it plays and its simulated time; emits no particles.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[SerializeField] bool m_PlayOnAwake = true;
		bool m_Playing;
		bool m_Stopped;
		float m_Time;

		// a system set to play on awake counts as playing until it is stopped
		public bool isPlaying { get { return !m_Stopped && (m_Playing || m_PlayOnAwake); } }
		public bool isStopped { get { return !isPlaying; } }
		public float time { get { return m_Time; } set { m_Time = value; } }

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			m_Playing = true;
			m_Stopped = false;
			if (withChildren)
			{
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
				{
					if (child != this)
					{
						child.Play(false);
					}
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			m_Playing = false;
			m_Stopped = true;
			if (withChildren)
			{
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
				{
					if (child != this)
					{
						child.Stop(false);
					}
				}
			}
		}

		public void Simulate(float t)
		{
			Simulate(t, true, true, true);
		}

		public void Simulate(float t, bool withChildren)
		{
			Simulate(t, withChildren, true, true);
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
			Simulate(t, withChildren, restart, true);
		}

		// advances the system's time by t (from 0 when restart) and leaves it paused there
		public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
		{
			m_Time = restart ? t : m_Time + t;
			m_Playing = false;
			m_Stopped = false;
			m_PlayOnAwake = false;
			if (withChildren)
			{
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
				{
					if (child != this)
					{
						child.Simulate(t, false, restart, fixedTimeStep);
					}
				}
			}
		}
	}
}
