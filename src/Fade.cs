/*
 * Drives a full-screen fade by easing the alpha of a black image between 0 (clear) and 1 (opaque).
 * Requests are queued and run one at a time in Update. Each task eases toward its target, and once
 * the easing completes, its callback runs before the next task starts. Callers either pass a
 * callback or yield on the returned observer inside a coroutine. Fade keeps the most recently
 * awoken instance in a static property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace TORVAVIA
{
	public class Fade: FadeBase
	{
		public static Fade Instance { get; private set; }

		protected override void AfterAwake()
		{
			Instance = this;
		}
	}



	public abstract class FadeBase : MonoBehaviour
	{
		public class ProcessObserver : CustomYieldInstruction
		{
			/// <summary>
			/// A coroutine yielding on this keeps waiting until the fade task's callback calls
			/// Finish.
			/// </summary>
			public override bool keepWaiting => !this.done;
			public void Finish() { this.done = true; }
			private bool done = false;
		}


		private class Task
		{
			public float to;
			public float duration;
			public Action callback;
		}


		protected abstract void AfterAwake();


		private void Awake()
		{
			this.alpha.EasingFunction = EasingUtil.linear;
			// The screen starts clear. The image's alpha is written only while a task is active,
			// so it keeps its scene value until the first fade.
			this.alpha.JumpTo(0);
			this.AfterAwake();
		}


		private void Update()
		{
			if (this.currentTask != null)
			{
				// Only alpha is replaced, and the image's RGB is kept. At alpha 0 the image is
				// disabled, so a clear overlay is not drawn and does not catch pointer input.
				this.black.color = new Color(this.black.color.r, this.black.color.g, this.black.color.b, this.alpha.Value);
				this.black.enabled = this.alpha.Value > 0;
				if (this.alpha.Completed)
				{
					if (this.currentTask.callback != null) this.currentTask.callback();
					this.currentTask = null;
				}
			}

			if (this.currentTask == null && this.tasks.Count > 0)
			{
				this.currentTask = this.tasks.Dequeue();
				// If the image already sits at the target alpha, the easing starts with zero
				// duration instead of spending the task's full duration on no change.
				if (this.black.color.a == this.currentTask.to)
				{
					this.alpha.EaseTo(this.currentTask.to, 0);
				} else {
					this.alpha.EaseTo(this.currentTask.to, this.currentTask.duration);
				}
			}
		}


		public void FadeOut(Action onFinisied, float duration = Duration)
		{
			var task = new Task();
			task.callback = onFinisied;
			task.duration = duration;
			task.to = 1;
			this.tasks.Enqueue(task);
		}


		public ProcessObserver FadeOut(float duration = Duration)
		{
			var process = new ProcessObserver();
			this.FadeOut(() => { process.Finish(); }, duration);
			return process;
		}


		public void FadeIn(Action onFinisied, float duration = Duration)
		{
			var task = new Task();
			task.callback = onFinisied;
			task.duration = duration;
			task.to = 0;
			this.tasks.Enqueue(task);
		}


		public ProcessObserver FadeIn(float duration = Duration)
		{
			var process = new ProcessObserver();
			this.FadeIn(() => { process.Finish(); }, duration);
			return process;
		}



		[SerializeField] private Image black;

		private const float Duration = 0.5f;
		private Queue<Task> tasks = new Queue<Task>();
		private EasingValue alpha = new EasingValue();
		private Task currentTask;
	}
}
