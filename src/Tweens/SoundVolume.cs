/*
 * Eases the volume of the target's AudioSource from a start value to an end value, using linear
 * easing by default.
 */
using System;
using UnityEngine;


namespace TORVAVIA.Tweens
{
	public class SoundVolume : Entity
	{
		public SoundVolume(GameObject target, float duration, bool scaledTime) : base(target, duration, scaledTime)
		{
			// The AudioSource is looked up once, here, so one added afterwards is not used.
			this.targetAudio = target.GetComponent<AudioSource>();
		}


		public SoundVolume To(float value)
		{
			this.to = value;
			return this;
		}


		public SoundVolume From(float value)
		{
			this.@from = value;
			return this;
		}


		public SoundVolume Function(Func<float, float, float, float> value)
		{
			this.function = value;
			return this;
		}



		public override void Apply()
		{
			// Unset endpoints are read from the current volume on the first Apply. Setting only To
			// fades from whatever volume is playing then.
			if (this.to == null) this.to = this.targetAudio.volume;
			if (this.from == null) this.from = this.targetAudio.volume;

			this.targetAudio.volume = this.function.Invoke(this.from.Value, this.to.Value, this.NormalizdElapsedTime);
		}


		private AudioSource targetAudio;
		private float? to;
		private float? from;
		private Func<float, float, float, float> function = EasingUtil.linear;
	}
}
