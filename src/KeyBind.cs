/*
 * Maps one named input button to inspector-assigned UnityEvents for press, release and hold. Each
 * handler claims the input only when the name matches and its event has a persistent listener;
 * otherwise the observer passes the input on. It never intercepts.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TORVAVIA
{
	public class KeyBind : KeyBindBase
	{
		public override bool IsInterceptor => false;
		
		public override bool OnButtonDown(string button)
		{
			if (this.button != button) return false;
			// Listeners added from code with AddListener are not counted by
			// GetPersistentEventCount, so an event with only runtime listeners is neither invoked
			// nor allowed to claim the input.
			if (this.onButtonDown != null && this.onButtonDown.GetPersistentEventCount() > 0)
			{
				this.onButtonDown.Invoke();
				return true;
			}
			else
			{
				return false;
			}
		}


		public override bool OnButtonUp(string button)
		{
			if (this.button != button) return false;
			if (this.onButtonUp != null && this.onButtonUp.GetPersistentEventCount() > 0)
			{
				this.onButtonUp.Invoke();
				return true;
			}
			else
			{
				return false;
			}
		}


		public override bool OnButton(string button, float axisPosition)
		{
			if (this.button != button) return false;
			if (this.onButton != null && this.onButton.GetPersistentEventCount() > 0)
			{
				// The axis value is not forwarded to the event.
				this.onButton.Invoke();
				return true;
			}
			else
			{
				return false;
			}
		}


		[SerializeField] private string button;
		[SerializeField] private UnityEvent onButtonDown;
		[SerializeField] private UnityEvent onButtonUp;
		[SerializeField] private UnityEvent onButton;
	}
}
