// Stand-in for Thread Ninja's CielaSpike.Task: runs a routine on a worker thread, hopping to the main loop at Ninja.JumpToUnity and back at Ninja.JumpBack.
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace CielaSpike
{
	/// <summary>
	/// The enumerator that a behaviour's coroutine runner drives (StartCoroutine(task)).
	/// The routine starts on a worker thread. Its background part runs there until it yields
	/// Ninja.JumpToUnity (what else it yields there is ignored); the main thread waits for that
	/// part to end, so the background work takes no game time and every run repeats exactly.
	/// The part after the hop runs on the main thread from the next frame on, and whatever it
	/// yields (null, WaitForSeconds, an IEnumerator, ...) goes to the coroutine runner, until it
	/// yields Ninja.JumpBack, which starts the next background part at once.
	/// JumpToUnity on the main thread and JumpBack on the worker change nothing.
	/// An exception in the routine ends the task with State Error and is logged.
	/// </summary>
	public class Task : IEnumerator
	{
		private readonly IEnumerator routine;
		private bool onMainThread;
		private object current;
		private volatile TaskState state;
		private Exception exception;

		public Task(IEnumerator routine)
		{
			this.routine = routine;
			state = TaskState.Init;
		}

		public TaskState State
		{
			get { return state; }
		}

		public Exception Exception
		{
			get { return exception; }
		}

		public object Current
		{
			get { return current; }
		}

		/// <summary>
		/// Stops the task: the routine is not advanced any more, and the coroutine ends at its
		/// next step. A background part that is running finishes its current step first.
		/// </summary>
		public void Cancel()
		{
			if (state == TaskState.Init || state == TaskState.Running)
			{
				state = TaskState.Cancelled;
			}
		}

		/// <summary>
		/// Yield this from a coroutine to wait until the task has ended (done, cancelled or failed).
		/// </summary>
		public IEnumerator Wait()
		{
			while (state == TaskState.Init || state == TaskState.Running)
			{
				yield return null;
			}
		}

		public bool MoveNext()
		{
			if (state == TaskState.Init)
			{
				state = TaskState.Running;
				onMainThread = false;
			}
			if (state != TaskState.Running)
			{
				current = null;
				return false;
			}
			if (!onMainThread)
			{
				// The routine starts (or has just jumped back) on the worker.
				return RunBackgroundPart();
			}
			while (true)
			{
				bool moved;
				try
				{
					moved = routine.MoveNext();
				}
				catch (Exception e)
				{
					Fail(e);
					return false;
				}
				if (state != TaskState.Running)
				{
					current = null;
					return false;
				}
				if (!moved)
				{
					state = TaskState.Done;
					current = null;
					return false;
				}
				object yielded = routine.Current;
				if (yielded == Ninja.JumpToUnity)
				{
					continue;
				}
				if (yielded == Ninja.JumpBack)
				{
					onMainThread = false;
					return RunBackgroundPart();
				}
				current = yielded;
				return true;
			}
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Runs the routine on a worker thread until it yields Ninja.JumpToUnity, ends or throws,
		/// and waits for that. Then the coroutine runner waits a frame before the main-thread part.
		/// </summary>
		private bool RunBackgroundPart()
		{
			bool reachedUnity = false;
			Exception error = null;
			var worker = new Thread(() =>
			{
				try
				{
					while (state == TaskState.Running && routine.MoveNext())
					{
						if (routine.Current == Ninja.JumpToUnity)
						{
							reachedUnity = true;
							break;
						}
					}
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			worker.IsBackground = true;
			worker.Start();
			worker.Join();

			current = null;
			if (error != null)
			{
				Fail(error);
				return false;
			}
			if (state != TaskState.Running)
			{
				return false;
			}
			if (!reachedUnity)
			{
				state = TaskState.Done;
				return false;
			}
			onMainThread = true;
			return true;
		}

		private void Fail(Exception e)
		{
			exception = e;
			state = TaskState.Error;
			current = null;
			Debug.LogError(e);
		}
	}
}
