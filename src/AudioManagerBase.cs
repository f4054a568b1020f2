using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// The AudioSource beside it, with its volume set in decibels as Config.Apply gives it.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public abstract class AudioManagerBase : MonoBehaviour
	{
		private AudioSource source;
		protected AudioSource Source { get { return this.source ?? (this.source = this.GetComponent<AudioSource>()); } }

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
	}
}
