/*
 * Maps elapsed time to a state name: times holds ascending boundaries paired with stateNames, and
 * past the last boundary a looping motion wraps around while a non-looping one holds its final
 * state.
 */
using System;
using UnityEngine;

namespace TORVAVIA.Animations
{
	public class Motion : ScriptableObject
	{
		[SerializeField]
		private string motionName;

		[SerializeField]
		private bool loop;

		[SerializeField]
		private string[] stateNames;

		[SerializeField]
		private float[] durations;

		[HideInInspector]
		[SerializeField]
		private float[] times;

		public string MotionName
		{
			get
			{
				return this.motionName;
			}
		}

		public string GetState(float elapsedTime)
		{
			if (elapsedTime >= this.times[this.times.Length - 1])
			{
				if (this.loop)
				{
					elapsedTime %= this.times[this.times.Length - 1];
				}
				else
				{
					return this.stateNames[this.stateNames.Length - 1];
				}
			}
			// Both arrays must be sorted and non-empty. An exact hit returns that index, and a
			// miss gives the complement of the next larger boundary. With times {0.5, 1.0}, 0.7
			// maps to state 1 and 0.5 maps to state 0.
			int index = Array.BinarySearch<float>(this.times, elapsedTime);
			if (index < 0)
			{
				index = ~index;
			}
			return this.stateNames[index];
		}
	}
}
