using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Plays one Music at a time on the AudioSource beside it.
	/// </summary>
	public class MusicManager : AudioManagerBase
	{
		public static MusicManager Instance { get; private set; }

		public Music CurrentMusic { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Null stops the music. The music playing now goes on undisturbed.
		/// </summary>
		public void Play(Music music)
		{
			if (music == this.CurrentMusic)
			{
				return;
			}
			this.CurrentMusic = music;
			if (music == null)
			{
				this.Source.Stop();
				this.Source.clip = null;
				return;
			}
			this.Source.clip = music.Clip;
			this.Source.Play();
		}
	}
}
