using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	/// <summary>
	/// One portrait slot of a talk window, showing a talker's image on the Image beside it.
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class TalkImage : MonoBehaviour
	{
		private Image image;
		private Image Image { get { return this.image ?? (this.image = this.GetComponent<Image>()); } }

		/// <summary>
		/// Shows the talker's image, or hides the slot for a null talker. TalkWindow passes true
		/// when the talker's Direction is the side of its slot (Left in slot 0, Right in the
		/// others); the image is then mirrored so that it faces the other side.
		/// </summary>
		public void Set(Talker talker, bool isSpeaker)
		{
			if (!talker)
			{
				this.Image.sprite = null;
				this.Image.enabled = false;
				return;
			}
			this.Image.sprite = talker.Image;
			this.Image.enabled = true;
			var scale = this.transform.localScale;
			scale.x = Mathf.Abs(scale.x) * (isSpeaker ? -1f : 1f);
			this.transform.localScale = scale;
		}

		public void Set(Color tint)
		{
			this.Image.color = tint;
		}
	}
}
