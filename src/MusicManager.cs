using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Plays one Music at a time on the AudioSource beside it.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class MusicManager : MonoBehaviour
	{
		public static MusicManager Instance { get; private set; }

		private AudioSource source;
		private AudioSource Source { get { return this.source ?? (this.source = this.GetComponent<AudioSource>()); } }

		private float volume;

		public Music CurrentMusic { get; private set; }

		/// <summary>
		/// In decibels: 0 is full volume and -80 nearly silent.
		/// </summary>
		public float Volume
		{
			get { return this.volume; }
			set
			{
				this.volume = value;
				this.Source.volume = Mathf.Pow(10f, value / 20f);
			}
		}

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
