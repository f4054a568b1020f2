/*
 * Offers static factories that attach one Tween component per GameObject, add a new tween entity
 * to it, and return the entity for chained configuration. In LateUpdate the component applies
 * every entity, removes the finished ones, and only then runs their finish callbacks. A callback
 * can therefore start a new tween on the same object without modifying the list mid-iteration, and
 * the component stays alive. The component destroys itself once no entities remain. Stop destroys
 * it immediately, dropping all tweens on that object without running callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TORVAVIA.Tweens;


namespace TORVAVIA
{
	[DisallowMultipleComponent]
	public class Tween : MonoBehaviour
	{
		private static Tween Create(GameObject target)
		{
			var tween = target.GetComponent<Tween>();
			// A second tween on the same object reuses the existing component, so several entities
			// run side by side.
			if (!tween) tween = target.AddComponent<Tween>();
			return tween;
		}


		public static void Stop(GameObject target)
		{
			var tween = target.GetComponent<Tween>();
			if (tween) Destroy(tween);
		}


		public static Move Move(GameObject target, float duration = 0.2f, bool scaledTime = true)
		{
			var t = Create(target);
			var entity = new Move(target, duration, scaledTime);
			t.entities.Add(entity);
			return entity;
		}


		public static Scale Scale(GameObject target, float duration, bool scaledTime = true)
		{
			var t = Create(target);
			var entity = new Scale(target, duration, scaledTime);
			t.entities.Add(entity);
			return entity;
		}


		public static Tweens.Color Color(GameObject target, float duration = 0.2f, bool scaledTime = true)
		{
			var t = Create(target);
			var entity = new Tweens.Color(target, duration, scaledTime);
			t.entities.Add(entity);
			return entity;
		}


		public static ShakePosition ShakePosition(GameObject target, float duration, bool scaledTime = true)
		{
			var t = Create(target);
			var entity = new ShakePosition(target, duration, scaledTime);
			t.entities.Add(entity);
			return entity;
		}


		public static SoundVolume SoundVolume(GameObject target, float duration, bool scaledTime = true)
		{
			var t = Create(target);
			var entity = new SoundVolume(target, duration, scaledTime);
			t.entities.Add(entity);
			return entity;
		}


		public static Value Value(GameObject target, float duration, bool scaledTime = true)
		{
			var t = Create(target);
			var entity = new Value(target, duration, scaledTime);
			t.entities.Add(entity);
			return entity;
		}


		private void LateUpdate()
		{
			foreach (var i in this.entities)
			{
				i.Apply();
			}

			var removed = false;
			List<Action> callbacks = null;
			foreach (var i in this.entities)
			{
				if (i.Finished)
				{
					removed = true;
					if (i.OnFinishedCallback != null)
					{
						if (callbacks == null) callbacks = new List<Action>();
						callbacks.Add(i.OnFinishedCallback);
					}
				}
			}
			if (removed) this.entities.RemoveAll(a => a.Finished);

			if (callbacks != null) foreach (var i in callbacks) i.Invoke();
			if (this.entities.Count == 0) Destroy(this);
		}


		private void OnEnable()
		{
			// AddComponent runs OnEnable before the factory adds its entity, so this clear does
			// not drop a new tween.
			this.entities.Clear();
		}


		private void OnDisable()
		{
			// Disabling the object discards every tween without its callback, so nothing resumes
			// on re-enable.
			this.entities.Clear();
		}

		
		private List<Tweens.Entity> entities = new List<Tweens.Entity>();
	}
}
