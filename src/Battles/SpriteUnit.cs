/*
 * Presents a Unit with a SpriteRenderer and StateAnimator on the child "Renderer/Sprite" and a
 * shadow renderer on "Renderer/Shadow". It looks these up by path on first use and caches them.
 * Motions go to the StateAnimator by name. SetAnimationData must supply the frame data and
 * optional motions those names rely on. Icon, Color and Visible read or write the sprite renderer
 * directly, and Visible also covers the shadow.
 */
using TORVAVIA.Animations;
using UnityEngine;

namespace TORVAVIA.Battles
{
	public class SpriteUnit : Unit
	{
		StateAnimator stateAnimator;
		SpriteRenderer _spriteRenderer;
		SpriteRenderer _shadowSpriteRenderer;
		[SerializeField] FrameAnimator frameAnimator;
		[SerializeField] GameObject pivot;

		/// <summary>
		/// These lookups require the child paths to exist under this transform. Otherwise
		/// GetComponent is called on a missing Transform and throws.
		/// </summary>
		StateAnimator StateAnimator { get { return stateAnimator ?? (stateAnimator = transform.Find("Renderer/Sprite").GetComponent<StateAnimator>()); } }
		SpriteRenderer SpriteRenderer { get { return _spriteRenderer ?? (_spriteRenderer = transform.Find("Renderer/Sprite").GetComponent<SpriteRenderer>()); } }
		SpriteRenderer ShadowSpriteRenderer { get { return _shadowSpriteRenderer ?? (_shadowSpriteRenderer = transform.Find("Renderer/Shadow").GetComponent<SpriteRenderer>()); } }
		protected override GameObject Pivot { get { return pivot; } }

		/// <summary>
		/// Sets the FrameAnimator's data and the StateAnimator's optional motions together, so both
		/// use the same FrameAnimationData.
		/// </summary>
		public void SetAnimationData(FrameAnimationData data)
		{
			frameAnimator.animationData = data;
			StateAnimator.OptionalMotions = data.OptionalMotions;
		}

		public override void PlayAttackMotion()
		{
			StateAnimator.Play("Attack");
		}

		public override void PlaySpellMotion()
		{
			StateAnimator.Play("Spell");
		}

		public override void PlayDamageMotion()
		{
			StateAnimator.Play("Damage");
		}

		public override void PlayStandMotion()
		{
			StateAnimator.Play("Stand");
		}

		public override void PlayShootMotion()
		{
			StateAnimator.Play("Shoot");
		}

		public override void PlayMoveMotion()
		{
			StateAnimator.Play("Move");
		}

		public override void PlayDeadMotion()
		{
			StateAnimator.Play("Dead");
		}

		public override void PlayPinchMotion()
		{
			StateAnimator.Play("Pinch");
		}

		public override void PlayMotion(string motionName)
		{
			StateAnimator.Play(motionName);
		}
		/// <summary>
		/// Dying takes priority over pinch, and Stand is played only when neither applies.
		/// </summary>
		public override void NormalizeSprite()
		{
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
			// Returns whichever sprite the renderer is showing at the moment, so the icon depends
			// on the current animation frame.
			get { return SpriteRenderer.sprite; }
		}

		public override bool Visible
		{
			set
			{
				// The shadow is toggled with the sprite, so a hidden unit leaves no shadow behind.
				SpriteRenderer.enabled = value;
				ShadowSpriteRenderer.enabled = value;
			}
		}

		public override Color Color
		{
			get { return SpriteRenderer.color; }
			set { SpriteRenderer.color = value; }
		}

		public override bool AnimateByScaledTime
		{
			set { }
		}
	}
}
