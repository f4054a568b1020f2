using System;
using UnityEngine;


namespace TORVAVIA.Tweens
{
	/// <summary>
	/// Moves the target between two positions, world or local. Each axis left unset at either
	/// end takes the target's position at the first Apply.
	/// </summary>
	public class Move : Entity
	{
		public Move(GameObject target, float duration, bool scaledTime) : base(target, duration, scaledTime)
		{
		}


		public Move To(Vector3 position)
		{
			this.toX = position.x;
			this.toY = position.y;
			this.toZ = position.z;
			return this;
		}


		public Move From(Vector3 position)
		{
			this.fromX = position.x;
			this.fromY = position.y;
			this.fromZ = position.z;
			return this;
		}


		public Move ToX(float value)
		{
			this.toX = value;
			return this;
		}


		public Move FromX(float value)
		{
			this.fromX = value;
			return this;
		}


		public Move ToY(float value)
		{
			this.toY = value;
			return this;
		}


		public Move FromY(float value)
		{
			this.fromY = value;
			return this;
		}


		/// <summary>
		/// Positions are local positions.
		/// </summary>
		public Move Local()
		{
			return this.Local(true);
		}


		public Move Local(bool value)
		{
			this.local = value;
			return this;
		}


		/// <summary>
		/// The easing, as f(start, end, t); easeOutCubic unless set.
		/// </summary>
		public Move Function(Func<float, float, float, float> value)
		{
			this.function = value;
			return this;
		}


		public override void Apply()
		{
			var transform = this.Target.transform;
			if (this.from == null)
			{
				// Filled at the first Apply, when Local can no longer change.
				var current = this.local ? transform.localPosition : transform.position;
				this.from = new Vector3(this.fromX ?? current.x, this.fromY ?? current.y, this.fromZ ?? current.z);
				this.to = new Vector3(this.toX ?? current.x, this.toY ?? current.y, this.toZ ?? current.z);
			}

			var t = this.NormalizdElapsedTime;
			var position = new Vector3(
				this.function(this.from.Value.x, this.to.Value.x, t),
				this.function(this.from.Value.y, this.to.Value.y, t),
				this.function(this.from.Value.z, this.to.Value.z, t));

			if (this.local)
				transform.localPosition = position;
			else
				transform.position = position;
		}


		private float? toX, toY, toZ;
		private float? fromX, fromY, fromZ;
		private Vector3? from;
		private Vector3? to;
		private bool local = false;
		private Func<float, float, float, float> function = EasingUtil.easeOutCubic;
	}
}
