/*
 * Plays the SpriteStudio splash animation once at startup, waits each frame until it stops, then
 * fades into the configured initial scene with half-second fades.
 */
using System.Collections;
using System.Collections.Generic;
using TORVAVIA.SpriteStudio;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORVAVIA
{
    public class Main : MonoBehaviour
    {
        [SerializeField]
        string initialSceneName;
        [SerializeField]
        GameObject spriteStudioSplashPrefab;

        [SerializeField]
        SpriteStudio.Manager spriteStudioManager;

        IEnumerator Start()
        {
            var splash = spriteStudioManager.Create(spriteStudioSplashPrefab);
            splash.Play("inout", false);
            while (splash.IsPlayingAnimation)
            {
                yield return null;
            }

            SwitchSceneFading.LoadAsync(initialSceneName, 0.5f, 0.5f);
        }
    }
}
