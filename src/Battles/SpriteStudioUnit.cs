/*
 * Drives a Unit through a SpriteStudio controller, which the serialized manager creates from the
 * prefab on first use. Each Play*Motion passes a fixed motion name to Play. The flag is true for
 * Spell, Stand, Move, Dead and Pinch, and false for Attack, Damage, Shoot and PlayMotion names.
 * Icon is null, and the Visible, Color and AnimateByScaledTime setters do nothing.
 */
using UnityEngine;

namespace TORVAVIA.Battles
{
	public class SpriteStudioUnit : Unit
	{
		[SerializeField] GameObject prefab;
		[SerializeField] SpriteStudio.Manager manager;
		[SerializeField] Transform scaler;

		SpriteStudio.Controller controller;
		SpriteStudio.Controller SpriteStudioController
		{
			get
			{
				// Unity's bool test on the controller is also false for a destroyed object, so a
				// destroyed controller is created again here.
				if (!controller)
				{
					controller = manager.Create(prefab);
					// The scaler is set to 1/32 in each axis only when a controller is created,
					// not on later reads.
					scaler.localScale = new Vector3(1f / 32f, 1f / 32f, 1f / 32f);
				}
				return controller;
			}
		}

		GameObject pivot;
		/// <summary>
		/// The first read looks up the child named "pivot" on the controller, and later reads reuse
		/// the cached object.
		/// </summary>
		protected override GameObject Pivot { get { return pivot ?? (pivot = SpriteStudioController.GetObjectByName("pivot")); } }

		public override void PlayAttackMotion()
		{
			SpriteStudioController.Play("Attack", false);
		}

		public override void PlaySpellMotion()
		{
			SpriteStudioController.Play("Spell", true);
		}

		public override void PlayDamageMotion()
		{
			SpriteStudioController.Play("Damage", false);
		}

		public override void PlayStandMotion()
		{
			SpriteStudioController.Play("Stand", true);
		}

		public override void PlayShootMotion()
		{
			SpriteStudioController.Play("Shoot", false);
		}

		public override void PlayMoveMotion()
		{
			SpriteStudioController.Play("Move", true);
		}

		public override void PlayDeadMotion()
		{
			SpriteStudioController.Play("Dead", true);
		}

		public override void PlayMotion(string motionName)
		{
			SpriteStudioController.Play(motionName, false);
		}

		public override void PlayPinchMotion()
		{
			SpriteStudioController.Play("Pinch", true);
		}

		public override void NormalizeSprite()
		{
			// Dying is checked first, so a dying unit plays Dead even if it also meets the pinch
			// condition.
			if (Dying)
			{
				PlayDeadMotion();
			}
			else if (ShouldPlayPinchMotion)
			{
				PlayPinchMotion();
			}
			else
			{
				PlayStandMotion();
			}
		}

		public override Sprite Icon
		{
			get { return null; }
		}

		public override bool Visible
		{
			set
			{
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
	}
}
