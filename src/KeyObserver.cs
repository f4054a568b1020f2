/*
 * Polls a configured list of input button names each frame and routes presses, releases and
 * non-zero axis values to registered bindings. BuildKeyBinds orders bindings front to back:
 * overlay canvases by descending render order, then camera canvases by descending camera depth,
 * then, within each canvas, by descending GetHierarchyPosition. The list ends at the first
 * interceptor. An unclaimed input moves down the list. As soon as any binding claims one, Update
 * returns, so the remaining buttons and phases wait for a later frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVAVIA
{
	public class KeyObserver : MonoBehaviour
	{
		public static List<KeyBindBase> BuildKeyBinds()
		{
			// Only root canvases in overlay or camera mode are walked. Nested canvases are covered
			// through their root, and world-space canvases never. A camera canvas with no camera
			// is drawn as an overlay, so it is ordered with them.
			var canvases = FindObjectsOfType<Canvas>().Where(a => a.isRootCanvas);
			var overlayCanvases = canvases.Where(a => a.renderMode == RenderMode.ScreenSpaceOverlay || (a.renderMode == RenderMode.ScreenSpaceCamera && !a.worldCamera)).OrderByDescending(a => a.renderOrder);
			var cameraCanvases = canvases.Where(a => a.renderMode == RenderMode.ScreenSpaceCamera && a.worldCamera).OrderByDescending(a => a.worldCamera.depth);
			var orderedCanvases = overlayCanvases.Concat(cameraCanvases);
			var result = new List<KeyBindBase>(KeyBindBase.Instances.Count);
			foreach (var canvas in orderedCanvases)
			{
				// Where(a => a) drops destroyed components still in the set, and only bindings
				// whose object is active in the hierarchy take part.
				var binds = KeyBindBase.Instances
					.Where(a => a)
					.Where(a => a.gameObject.activeInHierarchy)
					.Where(a => a.transform.IsChildOf(canvas.transform))
					.OrderByDescending(a => SelectableUtil.GetHierarchyPosition(canvas.transform, a.transform));

				foreach (var i in binds)
				{
					result.Add(i);
					if (i.IsInterceptor) return result;
				}
			}
			return result;
		}


		private void Update()
		{
			// The list is built lazily, at most once per frame, so frames with no input skip the
			// canvas scan entirely.
			List<KeyBindBase> orderedBinds = null;

			foreach (var button in this.buttons)
			{
				if (Input.GetButtonDown(button))
				{
					if (orderedBinds == null) orderedBinds = BuildKeyBinds();
					foreach (var i in orderedBinds)
					{
						if (i.OnButtonDown(button)) return;
						if (i.IsInterceptor) break;
					}
				}
			}

			foreach (var button in this.buttons)
			{
				if (Input.GetButtonUp(button))
				{
					if (orderedBinds == null) orderedBinds = BuildKeyBinds();
					foreach (var i in orderedBinds)
					{
						if (i.OnButtonUp(button)) return;
						if (i.IsInterceptor) break;
					}
				}
			}

			foreach (var button in this.buttons)
			{
				var position = Input.GetAxis(button);
				if (position != 0)
				{
					if (orderedBinds == null) orderedBinds = BuildKeyBinds();
					foreach (var i in orderedBinds)
					{
						if (i.OnButton(button, position)) return;
						if (i.IsInterceptor) break;
					}
				}
			}
		}


		[SerializeField] private string[] buttons;
	}
}
