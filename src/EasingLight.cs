/*
 * Softens switching a light on and off. Enabling drops the light to zero and eases it back up to
 * its intensity in a coroutine. Disabling leaves behind a copy of the light that fades out and
 * then destroys itself, unless the application is quitting.
 */
using UnityEngine;

namespace TORVAVIA
{
    /// <summary>
    /// 光の加減をイージングでいい感じに加工するスクリプト
    /// 点いたときはじわっと灯り、消えてもじわっと残って自然な感じになる
    /// </summary>
    [RequireComponent(typeof(Light))]
    public class EasingLight : MonoBehaviour
    {
        private bool applicationQuitting;
        private Light light;
        /// <summary>
        /// Intensity the turn-on is heading for; it stays non-null only while a turn-on runs or
        /// after one was cut off.
        /// </summary>
        private float? turnOnTarget;
        [SerializeField, Range(0f, 1f)] private float turnOnDuration = 0.1f; // 早く灯るべき
        [SerializeField, Range(0f, 1f)] private float turnOffDuration = 1f; // ゆっくり消えるべき
        private Light Light { get { return light ?? (light = GetComponent<Light>()); } }

        // アプリケーション終了時には残光を作らない
        private void OnApplicationQuit()
        {
            applicationQuitting = true;
        }
        private void OnEnable()
        {
            // With a zero duration the light keeps its intensity and no coroutine starts.
            if (turnOnDuration > 0)
            {
                StartCoroutine(TurnOnCoroutine());
            }
        }
        private System.Collections.IEnumerator TurnOnCoroutine()
        {
            // The intensity at enable time is the target, unless a turn-on was cut off by a disable
            // and its target is kept; the light drops to 0 and eases back up to it.
            if (turnOnTarget == null) turnOnTarget = Light.intensity;
            var initialIntensity = turnOnTarget.Value;
            var v = new EasingValue();
            v.JumpTo(0f);
            v.EaseTo(initialIntensity, turnOnDuration);
            // Set before the first yield, so the light is already dark when StartCoroutine
            // returns.
            Light.intensity = 0f;
            while (true)
            {
                // Yields first, so the intensity starts rising on the next frame.
                yield return null;
                Light.intensity = v.Value;
                if (v.Completed) break;
            }
            turnOnTarget = null;
        }
        private void OnDisable()
        {
            // A zero turnOffDuration switches off at once, with no lingering light.
            if (turnOffDuration == 0) return;
            if (applicationQuitting) return;
            var clone = new GameObject();
            clone.transform.position = transform.position;
            clone.transform.rotation = transform.rotation;
            // lossyScale is used because the clone has no parent, so its local scale is its world
            // scale.
            clone.transform.localScale = transform.lossyScale;
            var cloneLight = clone.AddComponent<Light>();
            cloneLight.alreadyLightmapped = Light.alreadyLightmapped;
            cloneLight.bounceIntensity = Light.bounceIntensity;
            cloneLight.color = Light.color;
            cloneLight.colorTemperature = Light.colorTemperature;
            cloneLight.cookie = Light.cookie;
            cloneLight.cookieSize = Light.cookieSize;
            cloneLight.cullingMask = Light.cullingMask;
            cloneLight.flare = Light.flare;
            // Starts from the current intensity, which may be partway through a turn-on.
            cloneLight.intensity = Light.intensity;
            cloneLight.range = Light.range;
            cloneLight.renderMode = Light.renderMode;
            cloneLight.shadowBias = Light.shadowBias;
            cloneLight.shadowCustomResolution = Light.shadowCustomResolution;
            cloneLight.shadowNearPlane = Light.shadowNearPlane;
            cloneLight.shadowNormalBias = Light.shadowNormalBias;
            cloneLight.shadowResolution = Light.shadowResolution;
            cloneLight.shadows = Light.shadows;
            cloneLight.shadowStrength = Light.shadowStrength;
            cloneLight.spotAngle = Light.spotAngle;
            cloneLight.type = Light.type;
            // The tween is tied to the clone and destroys it at the end, so nothing else has to
            // clean it up.
            Tween.Value(cloneLight.gameObject, turnOffDuration)
                .From(cloneLight.intensity).To(0f)
                .Callback(a =>
                {
                    cloneLight.intensity = a;
                })
                .OnFinished(() => Destroy(cloneLight.gameObject));
        }
    }
}
