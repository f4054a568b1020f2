// Builds the scene Prologue: the field the maps are drawn on, its camera and lights, the letter box, the text layer,
// the scene's own fade and the screen that skips to the title when clicked.
using TORVAVIA;
using TORVAVIA.Battles;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildPrologue(Transform root)
		{
			var controller = Node("CameraController", root);
			var cameraController = Add<CameraController>(controller, "camera", PrologueCamera(controller.transform));
			var field = Add<BattleField>(Node("BattleField", root));
			var lighting = Add<LightingController>(Node("Lighting", root), "field", field,
				"directionalLight", Add<Light>(Node("Directional Light", root)), "pointLight", Add<Light>(Node("Point Light", root)));
			var canvas = Canvas("Canvas", root, 0).transform;
			var textLayer = Node("TextLayer", canvas);
			var label = Label("Text", textLayer.transform);
			var fade = Add<LocalFade>(Node("Fade", canvas), "black", Add<Image>(Node("Black", canvas.Find("Fade"))));
			var prologue = Add<Prologue>(root.gameObject);
			Add<Button>(Node("Screen", canvas)).onClick.AddListener(prologue.OnClickedScreen);
			Add<Prologue>(root.gameObject, "field", field, "cameraController", cameraController, "label", label, "letterBox", LetterBox(canvas),
				"textLayer", textLayer, "fade", fade, "lightingController", lighting,
				"towerMap", Load<TiledMapFile>("Maps/PrologueTower"), "undergroundMap", Load<TiledMapFile>("Maps/PrologueUnderground"),
				"forestMap", Load<TiledMapFile>("Maps/PrologueForest"), "battleFieldMap", Load<TiledMapFile>("Maps/PrologueBattleField"));
		}

		/// <summary>
		/// The camera 10 units behind its controller, with the image effects the controller switches.
		/// </summary>
		static Camera PrologueCamera(Transform controller)
		{
			var camera = Add<Camera>(Node("Camera", controller));
			camera.transform.localPosition = new Vector3(0, 0, -10);
			Add<WaterMirror2D>(camera.gameObject);
			Add<Shimmer>(camera.gameObject);
			Add<Zoom>(camera.gameObject);
			return camera;
		}
	}
}
