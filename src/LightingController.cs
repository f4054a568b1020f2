/*
 * Combines two lighting layers, weather and location, into one light state and applies it every
 * frame. The ambient colour is multiplied across the layers, and each intensity and light colour
 * takes the larger of the two. Update scales the ambient colour and the intensities by an eased
 * volume. It also sets the character light to the brightness lost below full volume, so characters
 * stay lit when the scene dims. SetWeatherLight also replaces the spawned weather effect objects.
 */
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA
{
    /// <summary>
    /// ライティング制御
    /// ライティングは個別に持つこともできるが
    /// 地形全体用とキャラクター用に情報を統合できるようにする。
    /// </summary>
    public class LightingController : MonoBehaviour
    {
        [SerializeField]
        Light pointLight;
        [SerializeField]
        Light directionalLight;
        [SerializeField]
        Light characterLight;
        [SerializeField]
        BattleField field;

        LightStatus weatherLight = LightStatus.Default;
        /// <summary>
        /// SetLocationLight never sets pointLightColor, so for this layer it stays Color.clear from
        /// Default.
        /// </summary>
        LightStatus locationLight = LightStatus.Default;
        /// <summary>
        /// The eased volume factor starts at 1 from Awake, so the lights begin at full strength.
        /// </summary>
        EasingValue currentVolume = new EasingValue();

        /// <summary>
        /// Effect objects from the most recent SetWeatherLight call, destroyed when it is called
        /// again.
        /// </summary>
        List<GameObject> effectObjects = new List<GameObject>();

        void Awake()
        {
            currentVolume.JumpTo(1);
        }

        public void SetWeatherLight(Color ambientColor, float directionalLight, Color directionarlLightColor, float pointLight, Color pointLightColor, GameObject[] effectPrefabs, GameObject[] staticEffectPrefabs)
        {
            weatherLight.ambient = ambientColor;
            weatherLight.directionalLightIntensity = directionalLight;
            weatherLight.directionalLightColor = directionarlLightColor;
            weatherLight.pointLightIntensity = pointLight;
            weatherLight.pointLightColor = pointLightColor;

            foreach (var e in effectObjects)
            {
                Destroy(e);
            }
            effectObjects.Clear();
            // Moving effects are parented to this controller. Static effects are created only when
            // a field is assigned, placed at the field's bounds centre offset by the prefab's own
            // position, and parented to the field.
            foreach (var e in effectPrefabs)
            {
                var o = Instantiate(e, this.transform, false);
                effectObjects.Add(o);
            }
            if (field)
            {
                foreach (var e in staticEffectPrefabs)
                {
                    var o = Instantiate(e, field.Bounds.center + e.transform.position, Quaternion.identity, field.transform);
                    effectObjects.Add(o);
                }
            }

        }
        public void SetLocationLight(Color ambientColor, float directionalLight, Color directionalLightColor, float pointLight)
        {
            locationLight.ambient = ambientColor;
            locationLight.directionalLightIntensity = directionalLight;
            locationLight.directionalLightColor = directionalLightColor;
            locationLight.pointLightIntensity = pointLight;
        }

        /// <summary>
        /// Dimming eases over 0.2 seconds and brightening over 0.5 seconds, judged against the
        /// current volume. For example, going from 1 to 0.3 takes 0.2 seconds.
        /// </summary>
        public void SetVolume(float normalizedVolume)
        {
            if (currentVolume.Value > normalizedVolume)
            {
                currentVolume.EaseTo(normalizedVolume, 0.2f);
            }
            else
            {
                currentVolume.EaseTo(normalizedVolume, 0.5f);
            }
        }
        LightStatus CurrentLightStatus
        {
            get
            {
                return LightStatus.Add(weatherLight, locationLight);
            }
        }

        struct LightStatus
        {
            public Color ambient;
            public float directionalLightIntensity;
            public Color directionalLightColor;
            public float pointLightIntensity;
            public Color pointLightColor;

            public static LightStatus Add(LightStatus a, LightStatus b)
            {
                // Unity's Color multiplication is per channel, so a white ambient on either side
                // leaves the other side's ambient unchanged.
                return new LightStatus
                {
                    ambient = a.ambient * b.ambient,
                    directionalLightIntensity = Mathf.Max(a.directionalLightIntensity, b.directionalLightIntensity),
                    directionalLightColor = ColorUtil.Max(a.directionalLightColor, b.directionalLightColor),
                    pointLightIntensity = Mathf.Max(a.pointLightIntensity, b.pointLightIntensity),
                    pointLightColor = ColorUtil.Max(a.pointLightColor, b.pointLightColor)
                };
            }

            /// <summary>
            /// White ambient, zero intensities and clear light colours, so a default side leaves
            /// ambient unchanged when multiplied and loses every max.
            /// </summary>
            public static LightStatus Default
            {
                get
                {
                    return new LightStatus
                    {
                        ambient = Color.white,
                        directionalLightIntensity = 0.0f,
                        directionalLightColor = Color.clear,
                        pointLightIntensity = 0.0f,
                        pointLightColor = Color.clear
                    };
                }
            }
        }

        /// <summary>
        /// deltaVolume adds up the brightness lost to volume below 1. For example, with volume 0.5,
        /// ambient grayscale 0.8, directional intensity 1 and point intensity 0, it is 0.8 × -0.5 +
        /// 1 × -0.5 = -0.9, which gives the character light an intensity of 0.9.
        /// </summary>
        void Update()
        {
            float deltaVolume = 0.0f;
            LightStatus currentLightStatus = CurrentLightStatus;

            // Ambient is written only in flat ambient mode. In other modes it is left alone and
            // adds nothing to deltaVolume.
            if (RenderSettings.ambientMode == UnityEngine.Rendering.AmbientMode.Flat)
            {
                RenderSettings.ambientLight =
                    new Color(
                    currentLightStatus.ambient.r * currentVolume.Value,
                    currentLightStatus.ambient.g * currentVolume.Value,
                    currentLightStatus.ambient.b * currentVolume.Value);
                deltaVolume += currentLightStatus.ambient.grayscale * (currentVolume.Value - 1);
            }

            if (directionalLight)
            {
                directionalLight.intensity = currentLightStatus.directionalLightIntensity * currentVolume.Value;
                // Only the intensity is scaled by volume. The colour is applied as combined.
                directionalLight.color = currentLightStatus.directionalLightColor;
                deltaVolume += currentLightStatus.directionalLightIntensity * (currentVolume.Value - 1);
            }
            if(pointLight)
            {
                pointLight.intensity = currentLightStatus.pointLightIntensity * currentVolume.Value;
                pointLight.color = currentLightStatus.pointLightColor;
                deltaVolume += currentLightStatus.pointLightIntensity * (currentVolume.Value - 1);
            }
            if(characterLight)
            {
                // At a volume of 1 or above, deltaVolume is zero or positive and the character
                // light is turned off.
                if(deltaVolume < 0)
                {
                    characterLight.intensity = -deltaVolume;
                }else
                {
                    characterLight.intensity = 0;
                }
            }
        }
    }
}
