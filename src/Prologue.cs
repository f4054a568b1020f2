using System.Collections;
using System.Linq;
using TORVAVIA.Battles;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    /// <summary>
    /// Shows the prologue as four map vistas with fades and two captioned text cards, then loads
    /// the title screen. Clicking the screen loads the title at any point. It serves as the weather
    /// effector for each map, so weather assets can set its lighting.
    /// </summary>
    public class Prologue : MonoBehaviour, IWeatherEffector
    {
        [SerializeField]
        TORVAVIA.Battles.BattleField field;
        [SerializeField]
        TiledMapFile battleFieldMap;
        [SerializeField]
        TiledMapFile forestMap;
        [SerializeField]
        TiledMapFile undergroundMap;
        [SerializeField]
        TiledMapFile towerMap;
        [SerializeField]
        CameraController cameraController;
        [SerializeField]
        Text label;
        [SerializeField]
        LetterBox letterBox;
        [SerializeField]
        GameObject textLayer;
        [SerializeField]
        LocalFade fade;
        [SerializeField]
        LightingController lightingController;

        public LightingController LightingController { get { return lightingController; } }
        /// <summary>
        /// The weather status effect is accepted and ignored, since no battle uses it here.
        /// </summary>
        public UnitStatus WeatherStatusEffect { set { } }

        /// <summary>
        /// Starts fully faded with the letterbox shown and the text layer hidden. It then
        /// alternates maps and localized text pairs in a fixed order.
        /// </summary>
        IEnumerator Start()
        {
            fade.FadeOut(null, 0);
            letterBox.Show();
            textLayer.SetActive(false);
            yield return DrawMap(towerMap, WeatherType.Fine);
            yield return DrawMap(undergroundMap, WeatherType.Underground);
            yield return DrawText(true, Localization.Get("Script.Prologue.00"), Localization.Get("Script.Prologue.01"));
            yield return DrawMap(forestMap, WeatherType.Snow);
            yield return DrawMap(battleFieldMap, WeatherType.Moon);
            yield return DrawText(true, Localization.Get("Script.Prologue.10"), Localization.Get("Script.Prologue.11"));
            Title.LoadAsync();
        }

        public void OnClickedScreen()
        {
            Title.LoadAsync();
        }

        /// <summary>
        /// Joins the texts with a blank line between them and fades the label's alpha in over 1 s.
        /// It holds for 2 seconds per text, then either fades the whole layer out or fades just the
        /// text, clearing it and restoring its color.
        /// </summary>
        IEnumerator DrawText(bool fadeOut, params string[] texts)
        {
            var originalColor = label.color;
            label.text = string.Join(System.Environment.NewLine + System.Environment.NewLine, texts);
            textLayer.SetActive(true);
            fade.FadeIn(0.5f);
            {
                //ラスト時に使用しているのでこの書き方は非推奨
                var alpha = new EasingValue();
                alpha.JumpTo(0);
                alpha.EaseTo(1, 1f);
                while (!alpha.Completed)
                {
                    var color = originalColor;
                    color.a *= alpha.Value;
                    label.color = color;
                    yield return null;
                }
            }
            label.color = originalColor;
            yield return new WaitForSeconds(2 * texts.Length);
            if (fadeOut)
            {
                yield return fade.FadeOut(0.5f);
                textLayer.SetActive(false);
            }
            else
            {
                //ラスト時に使用しているのでこの書き方は非推奨
                var alpha = new EasingValue();
                alpha.JumpTo(1);
                alpha.EaseTo(0, 1f);
                while (!alpha.Completed)
                {
                    var color = originalColor;
                    color.a *= alpha.Value;
                    label.color = color;
                    yield return null;
                }
                label.text = string.Empty;
                label.color = originalColor;
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Hides and rebuilds the field from the map asset, loads and applies the weather, sets
        /// post effects, and shows the field. The camera is centered on the field's eye bounds and
        /// pans 10 units along -x over 6 s. Each map gets a 0.5 s fade in, a 4 s hold and a 0.5 s
        /// fade out.
        /// </summary>
        IEnumerator DrawMap(TiledMapFile asset, WeatherType weather)
        {
            field.Destroy();
            field.gameObject.SetActive(false);

            var map = new TiledMap(asset);
            yield return field.CreateAsync(map, cameraController.CameraDistance);

            var weatherLoader = new WeatherLoader(weather);
            yield return weatherLoader;
            weatherLoader.Asset.Apply(this);

            BattleUtil.InitializePostEffect(cameraController, map);

            field.gameObject.SetActive(true);

            // Stops any pan still running from the previous map before the camera is repositioned.
            Tween.Stop(cameraController.gameObject);
            cameraController.transform.position = field.GetEyeTargetBounds(cameraController).center;
            yield return null;
            Tween.Move(cameraController.gameObject, 6).To(cameraController.transform.position + new Vector3(-10, 0, -0)).Function(EasingUtil.linear);

            yield return fade.FadeIn(0.5f);
            yield return new WaitForSeconds(4);
            yield return fade.FadeOut(0.5f);
        }
    }
}
