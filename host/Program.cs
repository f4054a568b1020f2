// The start: plays the Unity player's part. Loads the scene Main, runs frames and reads one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			Start(Environment.GetEnvironmentVariable("GAME_START_SCENE") ?? "Main");
			string line;
			while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
			{
				Console.WriteLine("> " + line);
				try
				{
					if (!Run(line)) break;
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
				}
				Console.Write(Screen());
			}
			EngineLoop.ApplicationQuit();
			return 0;
		}

		/// <summary>
		/// Hands each scene that loads to its builder, loads the first scene and runs its first frames.
		/// </summary>
		public static void Start(string sceneName)
		{
			SceneManager.sceneLoaded -= Scenes.Build;
			SceneManager.sceneLoaded += Scenes.Build;
			SceneManager.LoadScene(sceneName);
			EngineLoop.Step();
		}

		static GameObject pointed;

		/// <summary>
		/// Runs one typed command; false ends the program.
		/// </summary>
		public static bool Run(string line)
		{
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			switch (words[0])
			{
				case "quit":
					return false;
				case "screen":
					return true;
				case "wait":
					EngineLoop.RunSeconds(words.Length > 1 ? float.Parse(words[1]) : 1f);
					return true;
				case "key":
					Input.PressButton(words[1]);
					break;
				case "axis":
					Input.SetAxis(words[1], float.Parse(words[2]));
					break;
				case "point":
					float x;
					if (words.Length == 3 && float.TryParse(words[1], out x))
					{
						Point(null, new Vector3(x, float.Parse(words[2])));
					}
					else
					{
						var target = Find(words[1]);
						Point(target, ScreenPosition(target));
					}
					break;
				case "click":
				{
					var target = Find(words[1]);
					// "click PATH X Y" clicks at that screen position (a spot on the battle field's screen).
					if (words.Length == 4) Point(target, new Vector3(float.Parse(words[2]), float.Parse(words[3])));
					else if (target != pointed) Point(target, ScreenPosition(target));
					PointerInput.Down(target, Input.mousePosition);
					PointerInput.Up(target, Input.mousePosition);
					PointerInput.Click(target, Input.mousePosition);
					break;
				}
				case "drag":
				{
					var target = Find(words[1]);
					if (target != pointed) Point(target, ScreenPosition(target));
					PointerInput.Drag(target, new Vector2(float.Parse(words[2]), float.Parse(words[3])));
					break;
				}
				case "scroll":
					PointerInput.Scroll(Find(words[1]), new Vector2(0, float.Parse(words[2])));
					break;
				case "slider":
					Find(words[1]).GetComponent<Slider>().value = float.Parse(words[2]);
					break;
				case "toggle":
					PointerInput.Click(Find(words[1]), Input.mousePosition);
					break;
				case "type":
					var field = Find(words[1]).GetComponent<InputField>();
					field.text = string.Join(" ", words.Skip(2));
					field.onEndEdit.Invoke(field.text);
					break;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					return true;
			}
			EngineLoop.Step();
			return true;
		}

		static void Point(GameObject target, Vector3 position)
		{
			if (pointed && pointed != target) PointerInput.Exit(pointed);
			Input.mousePosition = position;
			// A UI object over the world (a drag area) leaves the world object under the pointer as it was.
			if (!target || !target.GetComponentInParent<Canvas>()) Physics.PointedObject = target;
			if (target && pointed != target) PointerInput.Enter(target);
			pointed = target;
		}

		static Vector3 ScreenPosition(GameObject target)
		{
			var position = target.transform.position;
			var canvas = target.GetComponentInParent<Canvas>();
			if (canvas && canvas.renderMode == RenderMode.ScreenSpaceOverlay) return position;
			var camera = canvas && canvas.worldCamera ? canvas.worldCamera : Camera.main;
			return camera ? camera.WorldToScreenPoint(position) : position;
		}

		static IEnumerable<GameObject> Roots()
		{
			for (var i = 0; i < SceneManager.sceneCount; i++)
			{
				foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects()) yield return root;
			}
		}

		/// <summary>
		/// An object by its path from a scene root, or the first active object of that name.
		/// </summary>
		public static GameObject Find(string path)
		{
			var parts = path.Split(new[] { '/' }, 2);
			foreach (var root in Roots().Where(a => a.name == parts[0]))
			{
				var found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
				if (found) return found.gameObject;
			}
			var queue = new Queue<Transform>(Roots().Where(a => a.activeSelf).Select(a => a.transform));
			while (queue.Count > 0)
			{
				var transform = queue.Dequeue();
				// An object is found by its name or by the text it shows (items of a list share their name).
				var label = transform.GetComponent<Text>();
				if (transform.name == path || label && label.text == path) return transform.gameObject;
				foreach (Transform child in transform)
				{
					if (child.gameObject.activeSelf) queue.Enqueue(child);
				}
			}
			throw new ArgumentException("no object " + path);
		}

		/// <summary>
		/// The active objects that show a player something, indented by hierarchy.
		/// </summary>
		public static string Screen()
		{
			var text = new StringBuilder();
			for (var i = 0; i < SceneManager.sceneCount; i++)
			{
				var scene = SceneManager.GetSceneAt(i);
				text.AppendLine("[" + scene.name + "]");
				foreach (var root in scene.GetRootGameObjects().Where(a => a.activeSelf)) Print(root.transform, 0, text);
			}
			return text.ToString();
		}

		static bool Print(Transform transform, int depth, StringBuilder text)
		{
			var line = Describe(transform.gameObject);
			var children = new StringBuilder();
			foreach (Transform child in transform)
			{
				if (child.gameObject.activeSelf) Print(child, depth + 1, children);
			}
			if (line == null && children.Length == 0) return false;
			text.Append(new string(' ', depth * 2)).Append(transform.name).AppendLine(line);
			text.Append(children);
			return true;
		}

		static string Describe(GameObject go)
		{
			var parts = new List<string>();
			foreach (var component in go.GetComponents<Component>())
			{
				if (component is Behaviour && !((Behaviour)component).enabled) continue;
				if (component is Text) parts.Add("\"" + ((Text)component).text + "\"");
				else if (component is Button) parts.Add(((Button)component).interactable ? "[button]" : "[button off]");
				else if (component is Toggle) parts.Add(((Toggle)component).isOn ? "[x]" : "[ ]");
				else if (component is Slider) parts.Add("<" + ((Slider)component).value + ">");
				else if (component is InputField) parts.Add("{" + ((InputField)component).text + "}");
				else if (component is Image && ((Image)component).sprite) parts.Add("(" + ((Image)component).sprite.name + ")");
				else if (component is SpriteRenderer && ((SpriteRenderer)component).sprite) parts.Add("(" + ((SpriteRenderer)component).sprite.name + ")");
				else if (component is Renderer && ((Renderer)component).enabled && !(component is SpriteRenderer)) parts.Add("(" + component.GetType().Name + ")");
				else if (component is AudioSource && ((AudioSource)component).isPlaying) parts.Add("(playing " + ((AudioSource)component).clip.name + ")");
			}
			return parts.Count == 0 ? null : " " + string.Join(" ", parts);
		}
	}
}
