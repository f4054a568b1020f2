/*
 * Shows a stage's number, caption and formatted description in a window that slides in. Submit
 * destroys the view and runs the optional callback. Cancel only destroys it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages {
    public class StageView : MonoBehaviour {
        [SerializeField] Text stageNumberLabel = null;
        [SerializeField] Text captionLabel = null;
        [SerializeField] JapaneseHyphenation descriptionLabel = null;
        [SerializeField] Transform window = null;
        [SerializeField] Button submitButton = null;

        void Start() {
            // The window slides in from 256 units right of its current local x over 0.2 seconds.
            Tween.Move(window.gameObject, 0.2f).Local().FromX(window.transform.localPosition.x + 256f);
        }

        Action onSubmittedCallback;
        public void Show(string stageNumber, string caption, string description, Action submittedCallback) {
            onSubmittedCallback = submittedCallback;
            gameObject.SetActive(true);
            stageNumberLabel.text = stageNumber;
            captionLabel.text = caption;
            descriptionLabel.SetTextFormatting(description);
            // A null callback marks a stage that can only be viewed, so submit is disabled.
            if (onSubmittedCallback == null) {
                submitButton.interactable = false;
            }
        }
        public void OnSubmitted() {
            // Destroy takes effect at the end of the frame, so the callback still runs after this
            // call.
            Destroy(gameObject);
            if (onSubmittedCallback != null) {
                onSubmittedCallback();
            }
        }
        public void OnCanceled() {
            Destroy(gameObject);
        }
    }
}
