/*
 * Defines a startable task abstraction, a script-backed form of it, and a coroutine host reached
 * through a lazily created singleton. ScriptTask reports progress from its ScriptSystem once
 * started. TaskManager runs routines with a completion callback and hands routines to the
 * ThreadNinja helper. It also delays actions by scaled-time seconds and repeats a predicate once
 * per frame until the predicate returns false.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CielaSpike;

namespace TORVAVIA
{
	public abstract class Task
	{
		public abstract void Start();
		public abstract bool Processing { get; }
		public abstract bool Finished { get; }
	}
	public class ScriptTask : Task
	{
		private ScriptSystem script;
		private IScriptPlatform scriptPlatform;
		/// <summary>
		/// Before Start, both Processing and Finished are false, so an unstarted task counts as
		/// neither running nor done.
		/// </summary>
		private bool began;

		public ScriptTask(ScriptSystem script, IScriptPlatform platform)
		{
			this.script = script;
			this.scriptPlatform = platform;
		}

		public override void Start()
		{
			script.Execute(scriptPlatform);
			began = true;
		}

		public override bool Processing
		{
			get
			{
				if (!began) return false;
				return script.Processing;
			}
		}
		public override bool Finished
		{
			get
			{
				if (!began) return false;
				return !script.Processing;
			}
		}

	}
	public class TaskManager : MonoBehaviour
	{
		private static TaskManager instance;
		public static TaskManager Instance
		{
			get
			{
				// Unity's bool check treats a destroyed component as missing, so a fresh
				// GameObject is created once the old manager is gone.
				if (!instance)
				{
					var gameObject = new GameObject("TaskManager");
					instance = gameObject.AddComponent<TaskManager>();
				}
				return instance;
			}
		}

		void Awake()
		{
			// AddComponent runs Awake at once, so the lazy path and a manager placed in a scene
			// both register here.
			instance = this;
		}
		void OnDestroy()
		{
			// Only the registered manager clears the reference, so destroying a replaced one
			// leaves the live instance intact.
			if (instance == this) instance = null;
		}

		public new Coroutine StartCoroutine(IEnumerator routine, Action onCompleted)
		{
			return base.StartCoroutine(ProcessCoroutine(routine, onCompleted));
		}
		private IEnumerator ProcessCoroutine(IEnumerator routine, Action onCompleted)
		{
			// Yielding the enumerator runs it as a nested coroutine. onCompleted fires only if it
			// ends normally, not if it throws or the manager is destroyed first.
			yield return routine;
			if (onCompleted != null) onCompleted();
		}

#pragma warning disable 0618
		public Coroutine StartCoroutineAsync(IEnumerator routine)
		{
			return ThreadNinjaMonoBehaviourExtensions.StartCoroutineAsync(this, routine);
		}
#pragma warning restore 0618

		public void DelayOrder(Action action, float delaySecond)
		{
			StartCoroutine(DoDelayOrder(action, delaySecond));
		}
		private IEnumerator DoDelayOrder(Action action, float delaySecond)
		{
			// WaitForSeconds uses scaled time, so a zero timeScale holds the action back.
			yield return new WaitForSeconds(delaySecond);
			action();
		}

		public void DelayOrder<T>(T t, Action<T> action, float delaySecond)
		{
			StartCoroutine(DoDelayOrder(t, action, delaySecond));
		}
		private IEnumerator DoDelayOrder<T>(T t, Action<T> action, float delaySecond)
		{
			yield return new WaitForSeconds(delaySecond);
			action(t);
		}

		public void Repeat(Func<bool> repeatAction)
		{
			StartCoroutine(DoRepeat(repeatAction));
		}
		private IEnumerator DoRepeat(Func<bool> repeatAction)
		{
			while (repeatAction()) yield return null;
			// The predicate first runs in the frame Repeat is called. After it returns false, one
			// more frame passes before the coroutine ends.
			yield return null;
		}
	}
}
