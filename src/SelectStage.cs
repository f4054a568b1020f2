/*
 * Drives the stage-select scene: the player clicks map symbols, and the chosen symbol's event runs
 * and then hands control back. LoadAsync stores a static Builder before loading the scene, and
 * Start reads that Builder once and clears it. A click raycasts to a symbol, moves the camera to
 * it, and then runs its event directly or through a StageView confirmation. ProcessEvent hides the
 * system UI and sets processingEvent, which blocks further clicks until the symbol's completion
 * callback restores the UI, refreshes locations, restarts the music and auto-saves. The class also
 * builds shop and trade-in views on the UI canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA {
    [RequireComponent(typeof(SelectStages.LocationManager))]
    public class SelectStage : MonoBehaviour, IScriptPlatform {
        SelectStages.LocationManager locationManager;
        public SelectStages.LocationManager LocationManager {
            get {
                // The component is fetched on first use and then cached. RequireComponent
                // guarantees it exists on this object.
                return locationManager
                    = locationManager
                    ?? GetComponent<SelectStages.LocationManager>();
            }
        }

        [SerializeField] SelectStages.DragArea dragArea = null;
        [SerializeField] SelectStages.Menu menu = null;
        [SerializeField] UnityStandardAssets.ImageEffects.BlurOptimized blur = null;
        [SerializeField] TalkSystem talkSystem = null;
        [SerializeField] Image eventImage = null;
        [SerializeField] Canvas UICanvas = null;
        [SerializeField] Music bgm = null;

        [SerializeField] RectTransform systemUI = null;

        public static SelectStage Instance { get; private set; }

        /// <summary>
        /// This static value carries the start option across the scene load, because the instance
        /// that reads it does not exist until the new scene's Start runs.
        /// </summary>
        static SelectStages.Builder Builder { get; set; }
        public static void LoadAsync(bool startInitialStage) {
            Builder = new SelectStages.Builder { StartInitialStage = startInitialStage };
            SwitchSceneFading.LoadAsyncWithoutFadeIn("SelectStage", 0.5f);
        }

        void Awake() {
            Instance = this;
        }

        // Use this for initialization
        void Start() {
            // When the scene was opened without LoadAsync, Builder is null and the normal path
            // runs: the music starts and the screen fades in. On the prologue path, ProcessEvent's
            // completion callback does the same steps once the prologue ends.
            if (Builder != null && Builder.StartInitialStage) {
                ProcessEvent(prologue.Symbol);
            } else {
                MusicManager.Instance.Play(bgm);
                Fade.Instance.FadeIn(null);
            }

            // Clearing Builder keeps a stale flag from replaying the prologue the next time the
            // scene loads another way.
            Builder = null;
        }

        void OnDestroy() {
            // Instance is cleared only if it still points here, so a newer instance registered in
            // Awake is left in place.
            if (Instance == this) {
                Instance = null;
            }
        }

        bool processingEvent;

        [SerializeField] CameraController eyeTarget = null;
        public CameraController EyeTarget { get { return eyeTarget; } }

        public void OnClick() {
            // Clicks are ignored while a symbol's event is running. The flag is cleared only in
            // ProcessEvent's completion callback.
            if (processingEvent) {
                return;
            }

            var ray = eyeTarget.Camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                var ss = HoveredSymbol;
                if (ss) {
                    EyeTarget.MoveTo(ss.transform.position);
                    if (ss.IsSelectable) {
                        // A selectable symbol with an empty title runs its event at once. A titled
                        // one first opens a StageView, and its submit button runs the event.
                        if (string.IsNullOrEmpty(ss.Title)) {
                            ProcessEvent(ss);
                        } else {
                            var obj = Instantiate(stageViewPrefab);
                            obj.GetComponent<SelectStages.StageView>().Show(ss.Chapter,
                                Localization.Get(ss.Title),
                                Localization.Get(ss.Description),
                                () => {
                                    ProcessEvent(ss);
                                });
                        }
                    } else {
                        // A symbol that cannot be selected still shows its details. The null
                        // callback leaves the StageView's submit button disabled.
                        var obj = Instantiate(stageViewPrefab);
                        obj.GetComponent<SelectStages.StageView>().Show(ss.Chapter,
                            Localization.Get(ss.Title),
                            Localization.Get(ss.Description),
                            null);
                    }
                }
            }
        }

        SelectStages.Symbol HoveredSymbol {
            get {
                var ray = eyeTarget.Camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit)) {
                    // The symbol is looked up among the children of the hit object, so the
                    // collider may sit on a parent of the symbol component.
                    return hit.transform.gameObject.GetComponentInChildren<SelectStages.Symbol>();
                }
                return null;
            }
        }

        void ProcessEvent(SelectStages.Symbol symbol) {
            systemUI.gameObject.SetActive(false);

            processingEvent = true;

            // The chapter is recorded before Execute runs, so it is already set while the event
            // plays.
            GameData.Instance.LastChapter = symbol.ChapterType;
            symbol.Execute(this, () => {
                processingEvent = false;
                talkSystem.gameObject.SetActive(false);
                LocationManager.Refresh();
                MusicManager.Instance.Play(bgm);

                // The saved count is raised before the SaveData is built, so the written save
                // includes the new count.
                if (SaveData.AutoSaveSlot.HasValue) {
                    GameData.Instance.IncreaseSavedCount();

                    var saveData = new SaveData(GameData.Instance);
                    saveData.Save(SaveData.AutoSaveSlot.Value);
                }
                systemUI.gameObject.SetActive(true);
                Fade.Instance.FadeIn(null);
            });
        }
        public void OnClickedMenuButton() {
            menu.Show(() => {
                blur.enabled = false;
            });
            // Blur is turned on when the menu opens. The menu's close callback turns it off again.
            blur.enabled = true;
        }
        [SerializeField] LetterBox letterBox = null;
        public LetterBox LetterBox { get { return letterBox; } }

        public Sprite EventImage {
            set {
                eventImage.sprite = value;
                // The sprite converts to bool, so assigning null hides the image and assigning a
                // sprite shows it.
                eventImage.gameObject.SetActive(value);
                eventImage.SetNativeSize();
            }
        }
        [SerializeField] GameObject shopViewPrefab = null;
        public SelectStages.ShopView CreateShopView() {
            var obj = Instantiate(shopViewPrefab, UICanvas.transform);
            return obj.GetComponent<SelectStages.ShopView>();
        }

        [SerializeField] GameObject tradeInViewPrefab = null;
        public SelectStages.TradeInView CreateTradeInView() {
            var obj = Instantiate(tradeInViewPrefab, UICanvas.transform);
            return obj.GetComponent<SelectStages.TradeInView>();
        }

        [SerializeField] GameObject stageViewPrefab = null;
        [SerializeField] SelectStages.Location prologue = null;

        public TalkSystem TalkSystem { get { return talkSystem; } }
    }
}
