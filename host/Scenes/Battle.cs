// Builds the scene Battle (loaded additively by Battle.LoadAsync): the battle with its field, judge, camera, lights,
// SpriteStudio manager and unit marker, and the battle's UI with its windows. The stage prefab is put under the root
// by Battle.Start.
using TORVAVIA;
using TORVAVIA.Battles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildBattle(Transform root)
		{
			var field = Add<BattleField>(Node("BattleField", root));
			var judge = Add<Judge>(Node("Judge", root));
			var eyeTarget = BattleCamera(root);
			var manager = Add<TORVAVIA.SpriteStudio.Manager>(Node("SpriteStudio", eyeTarget.Camera.transform));
			var lighting = Add<LightingController>(Node("Lighting", root), "field", field,
				"directionalLight", Add<Light>(Node("Directional Light", root)), "pointLight", Add<Light>(Node("Point Light", root)),
				"characterLight", Add<Light>(Node("Character Light", root)));
			var marker = Add<UnitMarker>(Node("UnitMarker", root));
			Add<SpriteRenderer>(marker.gameObject).sprite = Load<Sprite>("Battle/UnitMarker");
			marker.gameObject.SetActive(false);
			Add<TORVAVIA.Battle>(root.gameObject, "battleField", field, "lightingController", lighting, "spriteStudioManager", manager,
				"judgeScript", judge, "UI", BattleUI(root, manager), "eyeTarget", eyeTarget, "currentUnitMarker", marker);
		}

		/// <summary>
		/// The eye target, turned by its rotation, with the camera 15 units behind it and the image effects the battle sets.
		/// </summary>
		static CameraController BattleCamera(Transform root)
		{
			var controller = Node("CameraController", root);
			var rotation = Node("Rotation", controller.transform);
			var camera = Add<Camera>(Node("Camera", rotation.transform), "m_FieldOfView", 30f);
			camera.tag = "MainCamera";
			camera.transform.localPosition = new Vector3(0, 0, -15);
			Add<Grayscale>(camera.gameObject);
			Add<Ripple>(camera.gameObject);
			Add<Distortion>(camera.gameObject);
			Add<Negative>(camera.gameObject);
			Add<ShakeColor>(camera.gameObject);
			Add<Shimmer>(camera.gameObject);
			Add<WaterMirror2D>(camera.gameObject);
			Add<Zoom>(camera.gameObject);
			var flash = Add<SpriteRenderer>(Node("FlashLight", camera.transform));
			flash.enabled = false;
			return Add<CameraController>(controller, "camera", camera, "cameraRotation", rotation.transform, "flashLight", flash);
		}

		static BattleUI BattleUI(Transform root, TORVAVIA.SpriteStudio.Manager manager)
		{
			var go = Node("BattleUI", root);
			var worldUI = Add<Canvas>(Node("WorldUI", go.transform));
			worldUI.renderMode = RenderMode.WorldSpace;
			var systemUI = Canvas("SystemUI", go.transform, 10);
			var ui = systemUI.transform;
			// The field's pointer events are taken by the screen behind every window.
			var fieldClick = Add<BattleFieldClickEvent>(Node("Field", ui), "onSubmit", new UnityEvent(), "onCancel", new UnityEvent(),
				"onMove", new UnityEvent());
			// Enable turns it on while a cell is picked.
			fieldClick.GetComponent<Modal>().enabled = false;
			var guide = Node("GuideWindow", ui);
			guide.SetActive(false);
			var guideWindow = Add<GuideWindow>(guide, "label", Label("Guide", guide.transform));
			var cancel = Button("Cancel", guide.transform, guideWindow.OnClickedCancelButton);
			Add<BackKeyButton>(cancel.gameObject);
			Set(guideWindow, "button", cancel);
			var autoMode = Label("Auto", ui, "Auto").gameObject;
			autoMode.SetActive(false);
			var totalDamage = Add<TotalDamageView>(Label("TotalDamage", ui).gameObject);
			totalDamage.gameObject.SetActive(false);
			var over = Node("Over", ui);
			over.SetActive(false);
			var overView = Add<Over>(over, "spriteStudioManager", manager,
				"winAnimationPrefab", Referer("Battle/Win"), "loseAnimationPrefab", Referer("Battle/Lose"));
			Add<Button>(over).onClick.AddListener(overView.OnClicked);
			var overlay = Canvas("OverlayUI", go.transform, 20).transform;
			return Add<BattleUI>(go, "unitSummaryWindow", UnitSummaryWindow(ui), "unitQueueWindow", UnitQueueWindow(ui),
				"selectAbilityWindow", SelectAbility(ui), "over", overView, "systemUI", systemUI, "worldUI", worldUI,
				"unitTextPrefab", Load<GameObject>("Views/Battle/UnitText"), "lifeGaugePrefab", Load<GameObject>("Views/Battle/LifeGauge"),
				"autoModeLabel", autoMode, "battleFieldClickEvent", fieldClick,
				"abilityCastNameWindowRoot", Add<RectTransform>(Node("AbilityCastWindows", ui)), "totalDamageView", totalDamage,
				"guideWindow", guideWindow, "talkSystem", TalkSystem(overlay), "letterBox", LetterBox(overlay),
				"rewardViewPrefab", Load<GameObject>("Views/Battle/RewardView"),
				"clearRewardViewPrefab", Load<GameObject>("Views/Battle/ClearRewardView"));
		}

		static PrefabReferer Referer(string path)
		{
			var referer = new PrefabReferer();
			Set(referer, "path", path);
			return referer;
		}

		/// <summary>
		/// The window of the unit under the cursor (or the acting one) and the expectation of the chosen ability on it.
		/// </summary>
		static UnitSummaryWindow UnitSummaryWindow(Transform parent)
		{
			var go = Node("UnitSummaryWindow", parent);
			var unit = Node("UnitWindow", go.transform);
			var face = Add<SpriteLoader>(Node("Face", unit.transform));
			Add<UnitWindow>(unit, "face", face, "unitName", Label("Name", unit.transform), "level", Label("Level", unit.transform),
				"HP", Label("HP", unit.transform), "hpGauge", Add<Image>(Node("HPGauge", unit.transform)),
				"mp", Label("MP", unit.transform), "mpGauge", Add<Image>(Node("MPGauge", unit.transform)),
				"actionPoint", Label("AP", unit.transform), "actionPointGauge", Add<Image>(Node("APGauge", unit.transform)),
				"stateLabel", Label("State", unit.transform), "stateEmptyLabel", Label("NoState", unit.transform, "-"));
			var expecting = Node("ExpectingWindow", go.transform);
			Add<ExpectingWindow>(expecting, "abilityName", Label("Ability", expecting.transform), "damage", Label("Damage", expecting.transform),
				"hitProbability", Label("Hit", expecting.transform), "criticalProbability", Label("Critical", expecting.transform),
				"addition", Label("Addition", expecting.transform), "defaultColor", Color.white, "alertColor", Color.red,
				"warningColor", Color.yellow);
			return Add<UnitSummaryWindow>(go, "unitWindow", unit.GetComponent<UnitWindow>(), "expectingWindow", expecting.GetComponent<ExpectingWindow>());
		}

		/// <summary>
		/// Eight slots of the turn order; the last child is the next to act.
		/// </summary>
		static UnitQueueWindow UnitQueueWindow(Transform parent)
		{
			var go = Node("UnitQueueWindow", parent);
			for (var i = 7; i >= 0; i--)
			{
				var item = Node("Queue" + i, go.transform);
				Add<Image>(item);
				Add<UnitQueueItem>(item, "shadow", Add<Shadow>(item), "image", Add<Image>(Node("Icon", item.transform)),
					"partyOutline", Color.blue, "enemyOutline", Color.red);
			}
			return Add<UnitQueueWindow>(go);
		}

		/// <summary>
		/// The command window: the ability list, the wait, survey, move back and system menu buttons, and the back key.
		/// </summary>
		static SelectAbility SelectAbility(Transform parent)
		{
			var go = Node("SelectAbility", parent);
			go.SetActive(false);
			var window = Node("Window", go.transform);
			var abilityWindow = Add<AbilityWindow>(Node("AbilityWindow", go.transform));
			Set(abilityWindow, "text", Label("Text", abilityWindow.transform));
			var scrollRect = Add<ScrollRect>(Node("Abilities", window.transform));
			scrollRect.content = Add<RectTransform>(Node("Content", scrollRect.transform));
			var select = Add<SelectAbility>(go);
			// Show wires the wait button to the unit's wait ability.
			var wait = Button("Wait", window.transform, () => { });
			var back = new UnityEvent();
			UnityEditor.Events.UnityEventTools.AddPersistentListener(back, select.OnPressedBackKey);
			Add<KeyInterceptor>(go, "onPressedBackKey", back);
			Add<SelectAbility>(go, "abilityWindow", abilityWindow, "scrollRect", scrollRect,
				"itemPrefab", Load<GameObject>("Views/Battle/SelectAbilityItem"), "separatorPrefab", Load<GameObject>("Views/Battle/Separator"),
				"window", window, "systemMenuPrefab", Load<GameObject>("Views/Battle/SystemMenu"),
				"waitAbilityButton", wait, "waitAbilityButtonLabel", wait.GetComponentInChildren<Text>(true),
				"surveyButton", Button("Survey", window.transform, select.OnClickedSurveyButton),
				"moveBackButton", Button("MoveBack", window.transform, select.OnClickedMoveBackButton));
			Button("SystemMenu", window.transform, select.OnClickedSystemMenuButton);
			return select;
		}
	}
}
