/*
 * Shows a scrollable list of the serialized tracks, where each button plays its track at once as a
 * preview. Show records the track playing at that moment, so OnCanceled can restore it, and builds
 * one button per track. OnDisable destroys those buttons, so the next Show starts from an empty
 * list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA {
    public class MusicList : MonoBehaviour {
        [SerializeField] GameObject itemPrefab = null;
        [SerializeField] ScrollRect scrollRect = null;
        [SerializeField] TitledMusic[] musics = null;
        Music resumeMusic;
        public void Show() {
            gameObject.SetActive(true);
            // This is captured before any preview starts, so cancelling goes back to the track
            // that was playing when the list opened.
            resumeMusic = MusicManager.Instance.CurrentMusic;

            foreach (var music in musics) {
                var item = Instantiate(itemPrefab, scrollRect.content, false);
                var button = item.GetComponent<Button>();
                button.transform.GetChild(0).GetComponent<Text>().text = music.Title;
                // foreach gives each iteration its own variable, so each button's lambda plays its
                // own track and not the last one in the array.
                button.onClick.AddListener(() => { MusicManager.Instance.Play(music); });
            }
        }
        public void OnCanceled() {
            MusicManager.Instance.Play(resumeMusic);
            Destroy(gameObject);
        }
        void OnDisable() {
            foreach (Transform item in scrollRect.content) {
                Destroy(item.gameObject);
            }
        }
    }
}
