/*
 * Greys out every Text under a button while the button is not interactable, and restores each
 * text's own colour when it becomes interactable again. Colours are captured once, on first use,
 * so texts added later are not tracked. The interactable state is polled every frame, and texts
 * are recoloured only when it changes.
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
	public class ButtonTextColorModifier : MonoBehaviour
	{
		private void Start()
		{
			this.Refresh();
		}


		private void Update()
		{
			if (this.previousInteractive != this.Button.interactable) this.Refresh();
		}


		private void Refresh()
		{
			this.previousInteractive = this.Button.interactable;
			foreach (var i in this.InitialColors)
			{
				i.Key.color = this.Button.interactable ? i.Value : ColorTheme.InactiveTextColor;
			}
		}


		private Dictionary<Text, Color> InitialColors
		{
			get
			{
				if (this.initialColors == null)
				{
					// Passing true includes inactive children, so texts that are hidden at capture
					// time still get recoloured.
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
		private bool previousInteractive;


		private Dictionary<Text, Color> initialColors;
	}
}
