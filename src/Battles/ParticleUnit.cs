/*
 * Acts as a Unit backed by a serialized ParticleSystem, but every motion method and
 * NormalizeSprite do nothing. Icon and Pivot are null, Color always reads white and ignores
 * writes, and AnimateByScaledTime ignores writes.
 */
using UnityEngine;

namespace TORVAVIA.Battles
{
	public class ParticleUnit : Unit
	{
		[SerializeField] ParticleSystem particleSystem;

		public override void PlayAttackMotion()
		{
		}

		public override void PlaySpellMotion()
		{
		}

		public override void PlayDamageMotion()
		{
		}

		public override void PlayStandMotion()
		{
		}

		public override void NormalizeSprite()
		{
		}

		public override void PlayShootMotion()
		{
		}

		public override void PlayDeadMotion()
		{
		}

		public override void PlayMoveMotion()
		{
		}

		public override void PlayPinchMotion()
		{
		}

		public override void PlayMotion(string motionName)
		{
		}

		public override Sprite Icon
		{
			get { return null; }
		}

		public override bool Visible
		{
			set
			{
				// Visible is the only member with an effect: it switches the particle system's
				// whole GameObject on or off.
				particleSystem.gameObject.SetActive(value);
			}
		}

		public override Color Color
		{
			get { return Color.white; }
			set { }
		}

		public override bool AnimateByScaledTime
		{
			set { }
		}

		protected override GameObject Pivot { get { return null; } }
	}
}
