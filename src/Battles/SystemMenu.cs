/*
 * Provides the in-battle system menu, which slides down into place when created and offers return
 * to title, config, purpose, log, escape and auto mode. Actions with lasting effects go through a
 * confirm dialog first; escape and auto destroy the menu before acting, while cancel just destroys
 * it.
 */
namespace TORVAVIA.Battles
{
    using UnityEngine;
    using UnityEngine.UI;

    public class SystemMenu : MonoBehaviour
    {
        [SerializeField]
        GameObject window = null;

        [SerializeField]
        Button escapeButton = null;

        [SerializeField]
        GameObject logViewPrefab = null;

        void Start()
        {
            // The window starts 400 units above its resting height and slides down over 0.2
            // seconds.
            Tween.Move(this.window.gameObject, 0.2f, true)
                .FromY(this.window.transform.localPosition.y + 400)
                .Local();
        }

        /// <summary>
        /// Turns the escape button on or off; the escape confirm can be reached only while it is
        /// interactable.
        /// </summary>
        public void SetEscapable(bool value)
        {
            this.escapeButton.interactable = value;
        }

        public void OnCanceled()
        {
            Destroy(gameObject);
        }

        public void OnClickedTitleButton()
        {
            UIResource.Instance.CreateConfirmDialog(
                Localization.Get("Battle.SystemMenu.ReturnToTitle.Warning"),
                Localization.Get("Battle.SystemMenu.ReturnToTitle.WarningYes"),
                Localization.Get("Battle.SystemMenu.ReturnToTitle.WarningNo"),
                Title.LoadAsync,
                null);
        }

        public void OnClickedConfigButton()
        {
            ConfigView.Create();
        }

        public void OnClickedShowPurposeButton()
        {
            UIResource.Instance.CreateNotice(Battle.Instance.PurposeMessage);
        }

        /// <summary>
        /// Escaping ends the battle as a failure through Battle.Finish(false).
        /// </summary>
        public void OnClickedEscapeButton()
        {
            UIResource.Instance.CreateConfirmDialog(
                Localization.Get("Battle.SystemMenu.Escape.Warning"),
                Localization.Get("Battle.SystemMenu.Escape.WarningYes"),
                Localization.Get("Battle.SystemMenu.Escape.WarningNo"),
                () =>
                {
                    Destroy(gameObject);
                    Battle.Instance.Finish(false);
                },
                null);
        }

        /// <summary>
        /// Opens the log view as a separate object and leaves this menu open.
        /// </summary>
        public void OnClickedLogButton()
        {
            Instantiate(logViewPrefab);
        }

        public void OnClickedAutoButton()
        {
            UIResource.Instance.CreateConfirmDialog(
                Localization.Get("Battle.SystemMenu.Auto.Warning"),
                Localization.Get("Battle.SystemMenu.Auto.WarningYes"),
                Localization.Get("Battle.SystemMenu.Auto.WarningNo"),
                () =>
                {
                    Destroy(gameObject);
                    Battle.Instance.EnableAutoMode();
                },
                null);
        }
    }
}
