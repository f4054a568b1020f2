using UnityEngine;
using System.Collections;

namespace CielaSpike
{
    public static class ThreadNinjaMonoBehaviourExtensions
    {
        /// <summary>
        /// The Task wraps the routine and is itself the enumerator handed to StartCoroutine, so the
        /// coroutine stays bound to this behaviour.
        /// </summary>
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {

            task = new Task(routine);

            return behaviour.StartCoroutine(task);
        }

        /// <summary>
        /// Same as above, with the Task discarded.
        /// </summary>
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            Task task;
            
            return StartCoroutineAsync(behaviour, routine, out task);
        }
    }
}
