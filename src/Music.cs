using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// A piece of music, played through MusicManager.
	/// </summary>
	public class Music : ScriptableObject
	{
		[SerializeField]
		private AudioClip clip;

		public AudioClip Clip
		{
			get { return this.clip; }
		}
	}
}
