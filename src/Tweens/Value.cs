/*
 * Eases a plain number between From and To, both defaulting to 0. The value for each frame goes to
 * the registered callbacks; the target object itself is never changed.
 */
using System;
using UnityEngine;


namespace TORVAVIA.Tweens
{
	public class Value: Entity
	{
		public delegate void CallbackAction(float time);


		public Value(GameObject target, float duration, bool scaledTime) : base(target, duration, scaledTime)
		{
		}


		public Value To(float value)
		{
			this.to = value;
			return this;
		}


		public Value From(float value)
		{
			this.@from = value;
			return this;
		}


		public Value Callback(Action<float> callback)
		{
			// Callbacks are combined, so calling Callback twice notifies both. With none
			// registered, Apply does nothing.
			this.callback += callback;
			return this;
		}


		public Value Function(Func<float, float, float, float> value)
		{
			this.function = value;
			return this;
		}



		public override void Apply()
		{
			if (this.callback != null) this.callback(this.function(this.@from, this.to, this.NormalizdElapsedTime));
		}


		private float to;
		private float from;
		private Action<float> callback;
		private Func<float, float, float, float> function = EasingUtil.linear;
	}
}
