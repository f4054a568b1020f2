/*
 * Defines a weather asset holding a skybox material, lighting values and effect prefabs. It also
 * defines a loader that finds such an asset by weather type under the WeatherEffect resource
 * folder.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TORVAVIA
{
    public class WeatherEffectSetting : ScriptableObject
    {
        [SerializeField]
        Material material;
        [SerializeField]
        GameObject[] effectPrefabs;
        [SerializeField]
        GameObject[] staticEffectPrefab;

        [SerializeField]
        Color ambientColor = Color.white;

        [SerializeField]
        float pointLightIntensity = 1;
        [SerializeField]
        Color pointLightColor = Color.white;

        [SerializeField]
        float directionalLightIntensity = 1;
        [SerializeField]
        Color directionalLightColor = Color.white;

        /// <summary>
        /// The skybox is always replaced. Lights and effect prefabs are passed on only when the
        /// effector has a lighting controller.
        /// </summary>
        public void Apply(IWeatherEffector effector)
        {
            RenderSettings.skybox = material;
            if (effector.LightingController)
            {
                effector.LightingController.SetWeatherLight(ambientColor, directionalLightIntensity, directionalLightColor, pointLightIntensity, pointLightColor, effectPrefabs, staticEffectPrefab);
            }
        }
    }

    public class WeatherLoader : ResourceLoader<WeatherEffectSetting>
    {
        public WeatherLoader(string path)
            : base(path)
        {
        }

        /// <summary>
        /// The resource path is built from the enum's name; for example, Snow loads
        /// WeatherEffect/Snow.
        /// </summary>
        public WeatherLoader(WeatherType weather)
            : base("WeatherEffect/" + weather)
        {
        }
    }
}
