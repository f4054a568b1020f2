using UnityEngine;


namespace TORVAVIA
{
	/// <summary>
	/// Rises from 0 to value and falls back to 0 over duration seconds of scaled time, starting
	/// when made.
	/// </summary>
	public class PunchValue
	{
		public PunchValue(float duration, float value)
		{
			this.startedTime = Time.time;
			this.duration = duration;
			this.value = value;
		}


		public bool Completed { get { return Time.time >= startedTime + duration; } }


		/// <summary>
		/// A half sine: value at half the duration, 0 at both ends.
		/// </summary>
		public float Value
		{
			get
			{
				if (Completed) return 0;
				var t = (Time.time - startedTime) / duration;
				return value * Mathf.Sin(Mathf.PI * t);
			}
		}


		private float duration;
		private float startedTime;
		private float value;
	}
}
