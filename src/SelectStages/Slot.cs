/*
 * Shows one equipment slot with the article's name and icon, or a placeholder when empty. Set
 * wires the button to the submit action or disables it. SetEvent stores the hover actions, which
 * the pointer handlers call with the slot's article when given.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages {
    [RequireComponent(typeof(Button))]
    public class Slot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        [SerializeField] Text text = null;
        [SerializeField] Image icon = null;
        Article Article { get; set; }
        public void Set(Article article, UnityAction submittedCallback) {
            Article = article;
            // An empty slot shows dashes and keeps whatever sprite the icon already had.
            if (article == null) {
                text.text = "--------";
            } else {
                text.text = Localization.Get(article.DisplayName);
                icon.sprite = article.Icon;
            }
            // The icon is sized only when a sprite is present; otherwise it is hidden. This covers
            // both an empty slot and an article without an icon.
            if (icon.sprite) {
                icon.SetNativeSize();
            } else {
                icon.enabled = false;
            }

            // Without a submit action the button is disabled instead of getting a listener.
            if (submittedCallback != null) {
                GetComponent<Button>().onClick.AddListener(submittedCallback);
            } else {
                GetComponent<Button>().interactable = false;
            }
        }
        Action<Article> onPointerEnter;
        Action onPointerExit;
        public void SetEvent(Action<Article> onPointerEnter, Action onPointerExit) {
            this.onPointerEnter = onPointerEnter;
            this.onPointerExit = onPointerExit;
        }
        public void OnPointerEnter(PointerEventData ped) {
            // Hover actions are optional; when they are null, entering or leaving the slot does
            // nothing.
            if (onPointerEnter != null) {
                onPointerEnter(Article);
            }
        }
        public void OnPointerExit(PointerEventData ped) {
            if (onPointerExit != null) {
                onPointerExit();
            }
        }
    }
}
