/*
 * Tints every Text under a button by multiplying its original colour by the tint currently on the
 * button's target graphic renderer. This makes labels dim and brighten along with the button's
 * transitions. Original colours are cached on first access, and texts are recoloured only when the
 * renderer tint changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace TORVAVIA
{
	/**
	 * ボタン
	 */
	[RequireComponent(typeof(Button))]
	public class ButtonTextColorMultiplier : MonoBehaviour
	{
		private void Start()
		{
			this.Refresh();
		}


		private void Update()
		{
			// Follows the tint of the target graphic, which a colour-tint transition sets on its
			// renderer, so text tracks the button's color transitions.
			if (this.previousColor != this.Button.targetGraphic.canvasRenderer.GetColor()) this.Refresh();
		}


		private void Refresh()
		{
			this.previousColor = this.Button.targetGraphic.canvasRenderer.GetColor();
			foreach (var i in this.InitialColors)
			{
				// The colour product is per channel, so a tint of (0.5, 0.5, 0.5, 1) turns white
				// text (1, 1, 1, 1) into grey (0.5, 0.5, 0.5, 1) and leaves alpha unchanged.
				i.Key.color = previousColor * i.Value;
			}
		}


		private Dictionary<Text, Color> InitialColors
		{
			get
			{
				if (this.initialColors == null)
				{
					var texts = GetComponentsInChildren<Text>(true);
					this.initialColors = new Dictionary<Text, Color>(texts.Length);
                    foreach(var text in texts)
					{
                        this.initialColors[text] = text.color;
                    }
				}
				return this.initialColors;
			}
		}


		private Button Button => this.button ?? (this.button = GetComponent<Button>());

		private Button button;
		private Color previousColor = Color.white;
		private Dictionary<Text, Color> initialColors;
	}
}
