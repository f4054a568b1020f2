// Builds the scene SelectStage: the world map's points and their links, the camera that pans over them, the drag
// area that picks them, the system UI with the menu, the letter box and the talk system the events speak through.
using System.Linq;
using TORVAVIA;
using TORVAVIA.SelectStages;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildSelectStage(Transform root)
		{
			var eyeTarget = Node("EyeTarget", root);
			var camera = Add<Camera>(Node("Camera", eyeTarget.transform));
			camera.tag = "MainCamera";
			camera.transform.localPosition = new Vector3(0, 10, -8);
			camera.transform.localRotation = Quaternion.Euler(50, 0, 0);
			var blur = Add<UnityStandardAssets.ImageEffects.BlurOptimized>(camera.gameObject);
			Add<Zoom>(camera.gameObject);
			var cameraController = Add<CameraController>(eyeTarget, "camera", camera);

			var map = Node("Map", root).transform;
			var prologue = Location(map, "Prologue", 0, 0, ShellType.サモナー, Add<OptionalSymbol>(Node("Prologue", map)), "", "", "");
			Add<PrologueEvent>(prologue.gameObject, "chapterType", ChapterType.Prototype);
			Add<DefaultSymbolSelectability>(prologue.gameObject);
			var stage1_1 = Location(map, "Stage1_1", 4, 0, ShellType.ウォリアーE, null, "1-1", "SelectStage.Stage1_1.Title", "SelectStage.Stage1_1.Description");
			Add<AcceptLoseEvent>(stage1_1.gameObject, "chapterType", ChapterType.Stage1_1, "beforeDemoPrefabs", new PrefabReferer[0],
				"stagePrefab", Referer("Stages/FreeBattle"), "afterDemoPrefabs", new PrefabReferer[0]);
			Add<DefaultSymbolSelectability>(stage1_1.gameObject);
			var shop = Location(map, "Shop", 4, 4, ShellType.アーチャーA, null, "", "SelectStage.Shop.Title", "SelectStage.Shop.Description");
			Add<ShopEvent>(shop.gameObject, "chapterType", ChapterType.Shop, "bgm", Load<Music>("Music/Track2"));
			Add<ShopSymbolSelectability>(shop.gameObject);
			var stage2_1 = Location(map, "Stage2_1", 8, 0, ShellType.アーチャーE, null, "2-1", "SelectStage.Stage2_1.Title", "SelectStage.Stage2_1.Description");
			StoryEvent(stage2_1, ChapterType.Stage2_1);
			Set(stage2_1.GetComponent<DefaultEvent>(), "afterDemoPrefabs", new[] { Referer("Stages/Stage2_1AfterDemo") });
			Add<DefaultSymbolSelectability>(stage2_1.gameObject);
			var stage2_1_1 = Location(map, "Stage2_1_1", 8, -4, ShellType.ウォリアーE, null, "2-1-1", "SelectStage.Stage2_1_1.Title", "SelectStage.Stage2_1_1.Description");
			Add<FreeEvent>(stage2_1_1.gameObject, "chapterType", ChapterType.Stage2_1_1, "stagePrefab", Referer("Stages/FreeBattle"));
			Add<FreeBattleSymbolSelectability>(stage2_1_1.gameObject);
			var stage2_2 = Location(map, "Stage2_2", 12, 2, ShellType.アーチャーE2, null, "2-2", "SelectStage.Stage2_2.Title", "SelectStage.Stage2_2.Description");
			StoryEvent(stage2_2, ChapterType.Stage2_2);
			Set(stage2_2.GetComponent<DefaultEvent>(), "beforeDemoPrefabs", new[] { Referer("Adventures/Demo") });
			var stage2_3 = Location(map, "Stage2_3", 12, -2, ShellType.ウォリアーE3, null, "2-3", "SelectStage.Stage2_3.Title", "SelectStage.Stage2_3.Description");
			StoryEvent(stage2_3, ChapterType.Stage2_3);
			Set(stage2_3.GetComponent<DefaultEvent>(), "stagePrefab", Referer("Stages/BossBattle"));
			Add<DefaultSymbolSelectability>(stage2_2.gameObject);
			Add<AlternativeSymbolSelectability>(stage2_2.gameObject, "otherSymbol", stage2_3.Symbol);
			Add<DefaultSymbolSelectability>(stage2_3.gameObject);
			Add<AlternativeSymbolSelectability>(stage2_3.gameObject, "otherSymbol", stage2_2.Symbol);
			var stage2_3_1 = Location(map, "Stage2_3_1", 16, -2, ShellType.アーチャーE3, null, "2-3-1", "SelectStage.Stage2_3_1.Title", "SelectStage.Stage2_3_1.Description");
			Add<FreeEvent>(stage2_3_1.gameObject, "chapterType", ChapterType.Stage2_3_1, "stagePrefab", Referer("Stages/FreeBattle"));
			Add<LoseCountGreaterThan>(stage2_3_1.gameObject, "value", 0);
			Link(prologue, stage1_1);
			Link(stage1_1, shop);
			Link(stage1_1, stage2_1);
			Link(stage2_1, stage2_1_1);
			Link(stage2_1, stage2_2);
			Link(stage2_1, stage2_3);
			Link(stage2_3, stage2_3_1);

			var canvas = Canvas("UICanvas", root, 0);
			canvas.worldCamera = camera;
			var dragArea = Add<DragArea>(Node("DragArea", canvas.transform));
			Add<RectTransform>(dragArea.gameObject).position = new Vector3(640, 360);
			var eventImage = Add<Image>(Node("EventImage", canvas.transform));
			eventImage.gameObject.SetActive(false);
			var systemUI = Add<RectTransform>(Node("SystemUI", canvas.transform));
			Object.Instantiate(Load<GameObject>("Views/GameStatusWindow"), systemUI, false);
			var letterBox = LetterBox(canvas.transform);
			var talkSystem = TalkSystem(canvas.transform);
			var menu = Menu(canvas.transform);

			Add<LocationManager>(root.gameObject, "startingLocation", prologue, "linkPrefab", Load<GameObject>("Views/LocationLink"));
			var selectStage = Add<SelectStage>(root.gameObject, "dragArea", dragArea, "menu", menu, "blur", blur, "talkSystem", talkSystem,
				"eventImage", eventImage, "UICanvas", canvas, "systemUI", systemUI, "eyeTarget", cameraController, "letterBox", letterBox,
				"shopViewPrefab", Load<GameObject>("Views/Shop/ShopView"), "tradeInViewPrefab", Load<GameObject>("Views/Shop/TradeInView"),
				"stageViewPrefab", Load<GameObject>("Views/StageView"), "prologue", prologue, "bgm", Load<Music>("Music/Track1"));
			Button("MenuButton", systemUI, selectStage.OnClickedMenuButton);
		}

		/// <summary>
		/// A map point: its symbol (a plain Symbol unless one is given), its unit's shell and the texts its view shows.
		/// The caller adds the event and the selectability rules.
		/// </summary>
		static Location Location(Transform map, string name, float x, float z, ShellType shell, Symbol symbol, string chapter, string title, string description)
		{
			symbol = symbol ?? Add<Symbol>(Node(name, map));
			symbol.transform.position = new Vector3(x, 0, z);
			Add<Symbol>(symbol.gameObject, "chapter", chapter, "title", title, "description", description);
			return Add<Location>(symbol.gameObject, "shell", shell, "links", new Location[0], "linkFromOffsets", new float[0], "linkToOffsets", new float[0]);
		}

		/// <summary>
		/// A story chapter: the story battle with no demos before or after.
		/// </summary>
		static void StoryEvent(Location location, ChapterType chapter)
		{
			Add<DefaultEvent>(location.gameObject, "chapterType", chapter, "beforeDemoPrefabs", new PrefabReferer[0],
				"stagePrefab", Referer("Stages/Stage2_1"), "afterDemoPrefabs", new PrefabReferer[0]);
		}

		/// <summary>
		/// Links two points both ways.
		/// </summary>
		static void Link(Location a, Location b)
		{
			Set(a, "links", a.Links.Append(b).ToArray());
			Set(b, "links", b.Links.Append(a).ToArray());
		}

		/// <summary>
		/// Black bars above and below the screen, with the places they move to when shown and hidden.
		/// </summary>
		static LetterBox LetterBox(Transform parent)
		{
			var go = Node("LetterBox", parent);
			RectTransform Bar(string name, float y)
			{
				var bar = Add<RectTransform>(Node(name, go.transform));
				bar.position = new Vector3(640, y);
				return bar;
			}
			var top = Bar("Top", 780);
			Add<Image>(top.gameObject);
			var bottom = Bar("Bottom", -60);
			Add<Image>(bottom.gameObject);
			return Add<LetterBox>(go, "top", top, "topHidePosition", Bar("TopHide", 780), "topShowPosition", Bar("TopShow", 690),
				"bottom", bottom, "bottomHidePosition", Bar("BottomHide", -60), "bottomShowPosition", Bar("BottomShow", 30));
		}

		/// <summary>
		/// The map menu, hidden until shown: its buttons, the play log, the party windows and the save slots.
		/// </summary>
		static Menu Menu(Transform parent)
		{
			var go = Node("Menu", parent);
			go.SetActive(false);
			var menu = Add<Menu>(go);
			Button("GhostList", go.transform, menu.OnClickedGhostListButton);
			Button("Article", go.transform, menu.OnClickedArticleButton);
			Button("BattleTeam", go.transform, menu.OnClickedBattleTeamButton);
			Button("CreateSlave", go.transform, menu.OnClickedCreateSlaveButton);
			Button("Save", go.transform, menu.OnClickedSaveButton);
			Button("Title", go.transform, menu.OnClickedTitleButton);
			Button("Config", go.transform, menu.OnClickedConfigButton);
			Add<BackKeyButton>(Button("Close", go.transform, menu.OnCanceled).gameObject);
			var playLog = Node("PlayLog", go.transform);
			Add<PlayLogView>(playLog, "text", Add<Text>(playLog));
			T Window<T>(string path) where T : Component
			{
				return Object.Instantiate(Load<GameObject>(path), go.transform, false).GetComponent<T>();
			}
			return Add<Menu>(go, "ghostList", Window<GhostList>("Views/Menu/GhostList"), "articleList", Window<ArticleList>("Views/Menu/ArticleList"),
				"ghostMenu", Window<GhostMenu>("Views/Menu/GhostMenu"), "battleTeamView", Window<BattleTeamView>("Views/Menu/BattleTeamView"),
				"saveDataView", SaveDataView(go.transform));
		}
	}
}
