using System;
using UnityEngine;


namespace TORVAVIA.Tweens
{
	/// <summary>
	/// One running tween. Tween.LateUpdate applies it each frame until Finished, then runs its
	/// OnFinished callback. Its progress comes from the clock, scaled time or unscaled as made,
	/// counted from its creation. A coroutine can yield it to wait until it finishes.
	/// </summary>
	public abstract class Entity : CustomYieldInstruction
	{
		protected Entity(GameObject target, float duration, bool scaledTime)
		{
			this.Target = target;
			this.duration = duration;
			this.scaledTime = scaledTime;
			this.startedTime = Now;
		}


		/// <summary>
		/// Sets the target to where it is at the current time.
		/// </summary>
		public abstract void Apply();


		public bool Finished { get { return ElapsedTime >= duration; } }


		public Action OnFinishedCallback { get; private set; }


		/// <summary>
		/// Runs callback after the frame the tween finishes in. A later call replaces it.
		/// </summary>
		public Entity OnFinished(Action callback)
		{
			this.OnFinishedCallback = callback;
			return this;
		}


		public override bool keepWaiting { get { return !Finished; } }


		protected GameObject Target { get; private set; }


		/// <summary>
		/// The elapsed time over the duration, from 0 to 1; 1 for a zero duration.
		/// </summary>
		protected float NormalizdElapsedTime
		{
			get
			{
				if (duration <= 0) return 1;
				return Mathf.Clamp01(ElapsedTime / duration);
			}
		}


		private float ElapsedTime { get { return Now - startedTime; } }


		private float Now { get { return scaledTime ? Time.time : Time.unscaledTime; } }


		private readonly float duration;
		private readonly bool scaledTime;
		private readonly float startedTime;
	}
}
