using System.Collections;
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Runs coroutines and counts those not yet finished, so that Battle waits for them.
	/// </summary>
	public class CoroutineProcessor : MonoBehaviour
	{
		public int CoroutineCount { get; private set; }

		/// <summary>
		/// Counted from the call until the routine ends.
		/// </summary>
		public new Coroutine StartCoroutine(IEnumerator routine)
		{
			this.CoroutineCount++;
			return base.StartCoroutine(this.Count(routine));
		}

		private IEnumerator Count(IEnumerator routine)
		{
			yield return routine;
			this.CoroutineCount--;
		}
	}
}
