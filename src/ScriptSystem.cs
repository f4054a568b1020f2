/*
 * Runs a subclass's ProcessCoroutine as a Unity coroutine, hosted either on this component or on
 * TaskManager.Instance, and remembers the host so Halt can stop it there. When the script ends
 * normally, the talk window is hidden, the running state is cleared and the optional callback
 * runs. Halt clears the state without hiding the window or calling the callback.
 */
using System.Collections;
using UnityEngine;

namespace TORVAVIA
{
    /// <summary>
    /// シーンスクリプト実行のためのシステム
    /// </summary>
    public abstract class ScriptSystem : MonoBehaviour
    {
        Coroutine coroutine;
        MonoBehaviour processor;

        protected IScriptPlatform ScriptPlatform { get; private set; }

        public bool Processing
        {
            // True from Execute until the script finishes or Halt is called.
            get { return coroutine != null; }
        }

        public void Execute(IScriptPlatform platform, System.Action callback = null)
        {
            this.ScriptPlatform = platform;

            // Hosting the coroutine on this component ties the script to this object's active
            // state.
            this.processor = this;
            this.coroutine = StartCoroutine(Process(callback));
        }

        public void ExecuteByTaskManager(IScriptPlatform platform, System.Action callback)
        {
            this.ScriptPlatform = platform;

            // The coroutine runs on TaskManager.Instance instead, so Halt must stop it there.
            this.processor = TaskManager.Instance;
            this.coroutine = this.processor.StartCoroutine(Process(callback));
        }

        private IEnumerator Process(System.Action callback)
        {
            yield return ProcessCoroutine();

            ScriptPlatform.TalkSystem.gameObject.SetActive(false);
            // Cleared before the callback, so a callback can start a new script and sees
            // Processing as false.
            coroutine = null;
            processor = null;

            if (callback != null)
            {
                callback();
                callback = null;
            }
        }

        protected abstract IEnumerator ProcessCoroutine();

        public void Halt()
        {
            if (coroutine != null && this.processor)
            {
                this.processor.StopCoroutine(coroutine);
                this.processor = null;
                coroutine = null;
            }
        }
    }
}
