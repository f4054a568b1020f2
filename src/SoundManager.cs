using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Plays sound effects on the AudioSource beside it; they may overlap.
	/// </summary>
	public class SoundManager : AudioManagerBase
	{
		public static SoundManager Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		public void Play(AudioClip clip)
		{
			this.Source.PlayOneShot(clip);
		}
	}
}
