/*
 * Base for components that receive input from the observer. Each handler returns true to consume
 * the input. Every instance adds itself to a shared static set in Awake and is removed in
 * OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;


namespace TORVAVIA
{
	public abstract class KeyBindBase : MonoBehaviour
	{
		public abstract bool IsInterceptor { get; }
		public abstract bool OnButtonDown(string button);
		public abstract bool OnButtonUp(string button);
		public abstract bool OnButton(string button, float axisPosition);

		public static HashSet<KeyBindBase> Instances => instances;
		private static HashSet<KeyBindBase> instances = new HashSet<KeyBindBase>();


		private void Awake()
		{
			instances.Add(this);
		}


		private void OnDestroy()
		{
			instances.Remove(this);
		}
	}
}
