/*
 * Tracks the playing Motion and its start time, and CurrentState asks that motion for the state at
 * the time elapsed since then. Awake starts the first serialized motion, and Play by name searches
 * OptionalMotions before the serialized list.
 */
using System.Linq;
using UnityEngine;

namespace TORVAVIA.Animations
{
	public class StateAnimator : MonoBehaviour
	{
		[SerializeField]
		private Motion[] motions;

		private Motion currentMotion;

		private float motionStartedTime;

		public Motion[] OptionalMotions { get; set; }

		private void Awake()
		{
			this.Play(this.motions[0]);
		}

		public void Play(string motionName)
		{
			Motion motion = null;
			if (this.OptionalMotions != null)
			{
				motion = (from a in this.OptionalMotions
				where a.MotionName == motionName
				select a).FirstOrDefault<Motion>();
			}
			// An unknown name leaves motion null, so Play(null) clears the current motion and
			// CurrentState then returns null.
			if (!motion)
			{
				motion = (from a in this.motions
				where a.MotionName == motionName
				select a).FirstOrDefault<Motion>();
			}
			this.Play(motion);
		}

		private void Play(Motion motion)
		{
			// Replaying the motion already current keeps its original start time instead of
			// restarting it.
			if (this.currentMotion == motion)
			{
				return;
			}
			this.currentMotion = motion;
			this.motionStartedTime = Time.time;
		}

		public string CurrentState
		{
			get
			{
				if (!this.currentMotion)
				{
					return null;
				}
				float elapsedTime = Time.time - this.motionStartedTime;
				return this.currentMotion.GetState(elapsedTime);
			}
		}
	}
}
