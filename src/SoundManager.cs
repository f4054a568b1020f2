using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Plays sound effects on the AudioSource beside it; they may overlap.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class SoundManager : MonoBehaviour
	{
		public static SoundManager Instance { get; private set; }

		private AudioSource source;
		private AudioSource Source { get { return this.source ?? (this.source = this.GetComponent<AudioSource>()); } }

		private float volume;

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

		public void Play(AudioClip clip)
		{
			this.Source.PlayOneShot(clip);
		}
	}
}
