// Stand-in for Unity's coroutines and yield instructions: Coroutine, WaitForSeconds(Realtime), WaitUntil/While, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// A running coroutine. Nested IEnumerators run inside it (a stack); it waits on the other yields.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		double waitUntil;
		int lastFrame;
		readonly List<Coroutine> waiters = new List<Coroutine>();

		Coroutine()
		{
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var coroutine = new Coroutine { owner = owner, root = routine, methodName = methodName };
			coroutine.stack.Push(routine);
			EngineLoop.coroutines.Add(coroutine);
			coroutine.Advance();
			return coroutine;
		}

		internal void Stop()
		{
			Finish();
		}

		void Finish()
		{
			if (done)
			{
				return;
			}
			done = true;
			stack.Clear();
			waitingOn = null;
			foreach (var waiter in waiters.ToArray())
			{
				if (!waiter.done && waiter.waitingOn == this)
				{
					waiter.waitingOn = null;
					waiter.Advance();
				}
			}
			waiters.Clear();
		}

		// Runs the routine up to its next yield that has to wait.
		void Advance()
		{
			while (!done)
			{
				if (owner.destroyed || !owner.m_GameObject.activeInHierarchy)
				{
					Finish();
					return;
				}
				if (stack.Count == 0)
				{
					Finish();
					return;
				}
				var top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, owner);
					Finish();
					return;
				}
				if (done)
				{
					return;
				}
				if (!moved)
				{
					stack.Pop();
					continue;
				}
				var yielded = top.Current;
				var nested = yielded as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				lastFrame = Time.frameCount;
				waitingOn = yielded;
				var seconds = yielded as WaitForSeconds;
				if (seconds != null)
				{
					waitUntil = Time.timeD + seconds.m_Seconds;
				}
				var other = yielded as Coroutine;
				if (other != null && !other.done)
				{
					other.waiters.Add(this);
				}
				return;
			}
		}

		bool Ready()
		{
			if (lastFrame >= Time.frameCount)
			{
				return false;
			}
			if (waitingOn is WaitForSeconds)
			{
				return Time.timeD >= waitUntil - 1e-6;
			}
			var operation = waitingOn as AsyncOperation;
			if (operation != null)
			{
				return operation.isDone;
			}
			var other = waitingOn as Coroutine;
			if (other != null)
			{
				return other.done;
			}
			// Any other yielded value, null included, resumes in the next frame's coroutine phase
			// here, whereas Unity resumes WaitForFixedUpdate and WaitForEndOfFrame at their own
			// points in the frame.
			return true;
		}

		// The coroutine phase of a frame, after Update.
		internal static void RunFrame()
		{
			foreach (var coroutine in EngineLoop.coroutines.ToArray())
			{
				if (!coroutine.done && coroutine.Ready())
				{
					coroutine.waitingOn = null;
					coroutine.Advance();
				}
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double waitUntil = -1;

		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public override bool keepWaiting
		{
			get
			{
				if (waitUntil < 0)
				{
					waitUntil = Time.unscaledTimeD + waitTime;
				}
				if (Time.unscaledTimeD >= waitUntil - 1e-6)
				{
					waitUntil = -1;
					return false;
				}
				return true;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	// An operation that finishes at the start of a later frame (scene loads and unloads, resource requests).
	public class AsyncOperation : YieldInstruction
	{
		internal static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

		// Does the work when the operation is due; a scene load waits while allowSceneActivation is false.
		internal Action work;
		internal bool holdsQueue;
		bool m_IsDone;
		float m_Progress;

		public bool isDone { get { return m_IsDone; } }

		/// <summary>
		/// This stub's progress stays 0 until the operation completes, or 0.9 while it is held,
		/// whereas Unity reports intermediate values.
		/// </summary>
		public float progress { get { return m_Progress; } }

		public bool allowSceneActivation { get; set; } = true;

		/// <summary>
		/// This stub stores priority but never reads it, whereas Unity uses it to order queued
		/// operations.
		/// </summary>
		public int priority { get; set; }

		/// <summary>
		/// A handler added after completion is never called in this stub, whereas Unity calls it at
		/// once.
		/// </summary>
		public event Action<AsyncOperation> completed;

		internal AsyncOperation()
		{
		}

		internal static AsyncOperation Queue(Action work, bool holdsQueue)
		{
			var operation = new AsyncOperation();
			operation.Enqueue(work, holdsQueue);
			return operation;
		}

		internal void Enqueue(Action work, bool holdsQueue)
		{
			this.work = work;
			this.holdsQueue = holdsQueue;
			pending.Add(this);
		}

		internal void Complete()
		{
			if (m_IsDone)
			{
				return;
			}
			pending.Remove(this);
			var w = work;
			work = null;
			if (w != null)
			{
				w();
			}
			m_Progress = 1f;
			m_IsDone = true;
			if (completed != null)
			{
				completed(this);
			}
		}

		// Scene operations finish in order; one held by allowSceneActivation == false holds those after it, as Unity does.
		internal static void ProcessPending()
		{
			bool held = false;
			foreach (var operation in pending.ToArray())
			{
				if (operation.m_IsDone)
				{
					continue;
				}
				if (operation.holdsQueue)
				{
					if (held)
					{
						continue;
					}
					if (!operation.allowSceneActivation)
					{
						operation.m_Progress = 0.9f;
						held = true;
						continue;
					}
				}
				operation.Complete();
			}
		}
	}
}
