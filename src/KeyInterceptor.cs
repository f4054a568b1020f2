/*
 * Blocks all input from reaching bindings lower in the order. It claims only the release of the
 * Cancel button, and only when its inspector event has a persistent listener, in which case that
 * event runs.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TORVAVIA
{
	public class KeyInterceptor : KeyBindBase
	{
		public override bool IsInterceptor => true;


		public override bool OnButtonDown(string button)
		{
			return false;
		}


		public override bool OnButtonUp(string button)
		{
			if (button == Constants.Button.Cancel && this.onPressedBackKey != null && this.onPressedBackKey.GetPersistentEventCount() > 0)
			{
				this.onPressedBackKey.Invoke();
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


		[SerializeField] private UnityEvent onPressedBackKey;
	}
}
