using System;
using UnityEngine;
using UnityEngine.UI;


namespace TORVAVIA.Tweens
{
	/// <summary>
	/// Fades the target's alpha: its CanvasGroup's if it has one, otherwise that of every
	/// Graphic and SpriteRenderer on it and its children. An end left unset takes the alpha at
	/// the first Apply.
	/// </summary>
	public class Color : Entity
	{
		public Color(GameObject target, float duration, bool scaledTime) : base(target, duration, scaledTime)
		{
		}


		public Color FromAlpha(float value)
		{
			this.fromAlpha = value;
			return this;
		}


		public Color ToAlpha(float value)
		{
			this.toAlpha = value;
			return this;
		}


		public override void Apply()
		{
			var canvasGroup = this.Target.GetComponent<CanvasGroup>();
			if (this.toAlpha == null) this.toAlpha = CurrentAlpha(canvasGroup);
			if (this.fromAlpha == null) this.fromAlpha = CurrentAlpha(canvasGroup);

			var alpha = EasingUtil.linear(this.fromAlpha.Value, this.toAlpha.Value, this.NormalizdElapsedTime);

			if (canvasGroup)
			{
				canvasGroup.alpha = alpha;
				return;
			}
			foreach (var graphic in this.Target.GetComponentsInChildren<Graphic>())
			{
				var c = graphic.color;
				c.a = alpha;
				graphic.color = c;
			}
			foreach (var sprite in this.Target.GetComponentsInChildren<SpriteRenderer>())
			{
				var c = sprite.color;
				c.a = alpha;
				sprite.color = c;
			}
		}


		private float CurrentAlpha(CanvasGroup canvasGroup)
		{
			if (canvasGroup) return canvasGroup.alpha;
			var graphic = this.Target.GetComponentInChildren<Graphic>();
			if (graphic) return graphic.color.a;
			var sprite = this.Target.GetComponentInChildren<SpriteRenderer>();
			if (sprite) return sprite.color.a;
			return 1f;
		}


		private float? fromAlpha;
		private float? toAlpha;
	}
}
