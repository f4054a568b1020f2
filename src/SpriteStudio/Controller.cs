using UnityEngine;

namespace TORVAVIA.SpriteStudio
{
	/// <summary>
	/// Plays the animations of one SpriteStudio 5 root instance made by Manager.Create.
	/// </summary>
	public class Controller : MonoBehaviour
	{
		Script_SpriteStudio_Root root;

		Script_SpriteStudio_Root Root
		{
			get { return root != null ? root : (root = GetComponentInChildren<Script_SpriteStudio_Root>(true)); }
		}

		/// <summary>
		/// True while an animation plays; a one-shot animation stops at its end.
		/// </summary>
		public bool IsPlayingAnimation
		{
			get { return Root != null && Root.IsPlaying; }
		}

		/// <summary>
		/// Plays the prefab's first animation once.
		/// </summary>
		public void Play()
		{
			Root.AnimationPlay(0, 1);
		}

		/// <summary>
		/// Plays the named animation from its start, looping until another one is played or once.
		/// A name the prefab lacks stops nothing and plays nothing.
		/// </summary>
		public void Play(string animationName, bool loop)
		{
			Root.AnimationPlay(animationName, loop ? 0 : 1);
		}

		/// <summary>
		/// The first part of the instance (itself included) with that name, or null.
		/// </summary>
		public GameObject GetObjectByName(string name)
		{
			foreach (Transform part in GetComponentsInChildren<Transform>(true))
			{
				if (part.name == name)
				{
					return part.gameObject;
				}
			}
			return null;
		}
	}
}
