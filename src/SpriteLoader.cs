using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	/// <summary>
	/// Loads a sprite by its Resources path onto the Image beside it. The previous sprite stays
	/// until the new one has loaded; a null path clears the image.
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class SpriteLoader : MonoBehaviour
	{
		private Image image;
		private Image Image { get { return this.image ?? (this.image = this.GetComponent<Image>()); } }

		/// <summary>
		/// The path of the sprite shown now, or null.
		/// </summary>
		public string CurrentPath { get; private set; }

		/// <summary>
		/// The path being loaded, or null when no load is pending.
		/// </summary>
		public string LoadingPath { get; private set; }

		public void LoadAsync(string path)
		{
			if (path == null)
			{
				this.LoadingPath = null;
				this.CurrentPath = null;
				this.Image.sprite = null;
				this.Image.enabled = false;
				return;
			}
			if (path == this.LoadingPath)
			{
				return;
			}
			// A newer request replaces a pending one; the pending load is then dropped when it ends.
			this.LoadingPath = null;
			if (path == this.CurrentPath)
			{
				return;
			}
			this.LoadingPath = path;
			// Run by the task manager, so the load also ends while this object is inactive.
			TaskManager.Instance.StartCoroutine(this.LoadCoroutine(path));
		}

		private IEnumerator LoadCoroutine(string path)
		{
			var request = Resources.LoadAsync<Sprite>(path);
			yield return request;
			if (!this || this.LoadingPath != path)
			{
				yield break;
			}
			this.LoadingPath = null;
			this.CurrentPath = path;
			this.Image.sprite = request.asset as Sprite;
			this.Image.enabled = true;
		}
	}
}
