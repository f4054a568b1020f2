using System;
using UnityEngine;


namespace TORVAVIA
{
	/// <summary>
	/// A number that eases to a target over a time. It is worked out from Time.time when read,
	/// so nothing has to update it, and it holds still while Time.timeScale is 0.
	/// </summary>
	public class EasingValue
	{
		/// <summary>
		/// Given (start, end, t) with t from 0 to 1. easeOutCubic unless set.
		/// </summary>
		public Func<float, float, float, float> EasingFunction { get; set; } = EasingUtil.easeOutCubic;


		/// <summary>
		/// The current value: ToValue once Completed.
		/// </summary>
		public float Value
		{
			get
			{
				if (Completed) return to;
				return EasingFunction(from, to, (Time.time - startedTime) / duration);
			}
		}


		/// <summary>
		/// The target of the last EaseTo or JumpTo.
		/// </summary>
		public float ToValue { get { return to; } }


		/// <summary>
		/// True once the duration of the last EaseTo has passed; at once after JumpTo or a zero
		/// duration.
		/// </summary>
		public bool Completed { get { return duration <= 0 || Time.time >= startedTime + duration; } }


		/// <summary>
		/// Sets the value at once.
		/// </summary>
		public void JumpTo(float value)
		{
			from = value;
			to = value;
			duration = 0;
			startedTime = Time.time;
		}


		/// <summary>
		/// Eases from the current value to value over duration seconds of scaled time.
		/// </summary>
		public void EaseTo(float value, float duration)
		{
			from = Value;
			to = value;
			this.duration = duration;
			startedTime = Time.time;
		}


		private float from;
		private float to;
		private float duration;
		private float startedTime;
	}
}
