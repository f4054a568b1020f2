/*
 * Jitters a target around the position it had on its first Apply, in world or local space. Each
 * axis gets a random offset that shrinks linearly to zero over the duration.
 */
using System;
using UnityEngine;


namespace TORVAVIA.Tweens
{
	public class ShakePosition : Entity
	{
		public ShakePosition(GameObject target, float duration, bool scaledTime) : base(target, duration, scaledTime)
		{
		}

		public ShakePosition Amount(Vector3 value)
		{
			this.amount = value;
			return this;
		}

		public ShakePosition Amount(float value)
		{
			this.amount = new Vector3(value, value, value);
			return this;
		}

		public ShakePosition Local(bool value)
		{
			this.local = value;
			return this;
		}


		public override void Apply()
		{
			// Local must be chosen before the first Apply, because the start point is captured
			// once in that space.
			if (this.initialPosition == null)
				this.initialPosition = this.local ? this.Target.transform.localPosition : this.Target.transform.position;

			// With amount 2 at normalized time 0.25, the reduction is 0.75, so each axis offset is
			// drawn from -1.5 to 1.5. At time 1 the range collapses to zero.
			var reduction = 1 - this.NormalizdElapsedTime;

			var x = UnityEngine.Random.Range(-reduction * this.amount.x, reduction * this.amount.x);
			var y = UnityEngine.Random.Range(-reduction * this.amount.y, reduction * this.amount.y);
			var z = UnityEngine.Random.Range(-reduction * this.amount.z, reduction * this.amount.z);

			var offset = new Vector3(x, y, z);

			if (this.local)
				this.Target.transform.localPosition = (Vector3)this.initialPosition + offset;
			else
				this.Target.transform.position = (Vector3)this.initialPosition + offset;
		}


		private Vector3 amount = Vector3.zero;
		private bool local = false;
		private Vector3? initialPosition;
	}
}
