/*
 * Eases a target's local scale from a start vector to an end vector. All three axes use the same
 * easing function, which defaults to ease-out cubic.
 */
using System;
using UnityEngine;


namespace TORVAVIA.Tweens
{
	public class Scale : Entity
	{
		public Scale(GameObject target, float duration, bool scaledTime) : base(target, duration, scaledTime)
		{
		}


		public Scale To(Vector3 scale)
		{
			this.to = scale;
			return this;
		}


		public Scale From(Vector3 scale)
		{
			this.@from = scale;
			return this;
		}


		public Scale Function(Func<float, float, float, float> value)
		{
			this.function = value;
			return this;
		}



		public override void Apply()
		{
			// Unset endpoints are taken from the current local scale on the first Apply. With only
			// To set, the tween starts from wherever the object is at that moment; with neither
			// set, the scale stays put.
			if (this.to == null) this.To(this.Target.transform.localScale);
			if (this.from == null) this.From(this.Target.transform.localScale);

			var x = this.function.Invoke(this.@from.Value.x, this.to.Value.x, this.NormalizdElapsedTime);
			var y = this.function.Invoke(this.@from.Value.y, this.to.Value.y, this.NormalizdElapsedTime);
			var z = this.function.Invoke(this.@from.Value.z, this.to.Value.z, this.NormalizdElapsedTime);

			this.Target.transform.localScale = new Vector3(x, y, z);
		}



		private Vector3? to;
		private Vector3? from;
		private Func<float, float, float, float> function = EasingUtil.easeOutCubic;
	}
}
