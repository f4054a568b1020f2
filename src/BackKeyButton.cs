/*
 * Lets a UI button be triggered by the Cancel input. When the observer reports Cancel released and
 * the button is interactable, the button's click handlers run and the input is claimed. By default
 * the component is an interceptor, so bindings below it never see input.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	[RequireComponent(typeof(Button))]
	public class BackKeyButton : KeyBindBase
	{
		private Button Button => this.button ?? (this.button = GetComponent<Button>());
		public override bool IsInterceptor => this.isInterceptor;

		public override bool OnButtonDown(string button)
		{
			return false;
		}


		public override bool OnButtonUp(string button)
		{
			if (button == Constants.Button.Cancel && this.Button.interactable)
			{
				this.Button.onClick.Invoke();
				return true;
			}
			else
			{
				return false;
			}
		}


		public override bool OnButton(string button, float axisPosition)
		{
			return false;
		}



		/// <summary>
		/// When cleared in the inspector, input that this button does not claim continues to the
		/// bindings below it.
		/// </summary>
		[SerializeField] private bool isInterceptor = true;
		private Button button;
	}
}
