/*
 * Config screen that binds two volume sliders and two language toggles to SystemData.Config,
 * applying each change at once and saving the config when the view is disabled. Create
 * instantiates the prefab from Resources. Start loads the current values into the controls, then
 * shows the version and, after a VersionRequest, a newer-version message. ignoreChangeEvent is
 * raised whenever code sets the controls, so the handlers skip those changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	public class ConfigView : MonoBehaviour
	{
		[SerializeField]
		Slider bgmVolume;

		[SerializeField]
		Slider seVolume;

		[SerializeField]
		Text versionLabel;

		[SerializeField]
		Text newVersionMessage;

		[SerializeField]
		Button openManualButton;

		[SerializeField]
		Toggle languageIsJapanese;

		[SerializeField]
		Toggle languageIsEnglish;

		/// <summary>
		/// Every change handler checks this first; true means the value came from code, not the
		/// player.
		/// </summary>
		bool ignoreChangeEvent;

		/// <summary>
		/// Holds the loaded prefab weakly so it can be reclaimed; Create reloads it from Resources
		/// once Target is gone.
		/// </summary>
		static System.WeakReference prefabCache;

		public static void Create()
		{
			GameObject prefab = null;
			if(prefabCache != null)
			{
				prefab = prefabCache.Target as GameObject;
			}
			if(!prefab)
			{
				prefab = Resources.Load<GameObject>("View/ConfigView");
				prefabCache = new System.WeakReference(prefab);
			}
			Instantiate(prefab);
		}

		IEnumerator Start()
		{
			ignoreChangeEvent = true;

			//音量設定
			bgmVolume.value = SystemData.Config.bgmVolume;
			bgmVolume.onValueChanged.AddListener(OnChangedBgmVolume);
			seVolume.value = SystemData.Config.soundVolume;
			seVolume.onValueChanged.AddListener(OnChangedSeVolume);

			languageIsEnglish.isOn = SystemData.Config.language == Constants.Language.English;
			languageIsEnglish.onValueChanged.AddListener(OnChangedLanguageIsEnglish);
			languageIsJapanese.isOn = SystemData.Config.language == Constants.Language.Japanese;
			languageIsJapanese.onValueChanged.AddListener(OnChangedLanguageIsJapanese);

			ignoreChangeEvent = false;

			versionLabel.text = Constants.Version;

			var versionRequest = new VersionRequest();
			yield return versionRequest;

			// The message is set only when FoundNewVersion is true; otherwise it keeps its prefab
			// text.
			if(versionRequest.FoundNewVersion)
			{
				newVersionMessage.text = versionRequest.Message;
			}
		}

		/// <summary>
		/// This also runs when OnCanceled destroys the object, so closing the screen saves the
		/// config.
		/// </summary>
		void OnDisable()
		{
			SystemData.SaveConfig();
		}

		void OnChangedBgmVolume(float value)
		{
			if(ignoreChangeEvent){
				return;
			}

			SystemData.Config.bgmVolume = value;
			SystemData.Config.Apply();
		}

		void OnChangedSeVolume(float value)
		{
			if(ignoreChangeEvent){
				return;
			}

			SystemData.Config.soundVolume = value;
			SystemData.Config.Apply();
		}

		void OnChangedLanguageIsJapanese(bool value)
		{
			if(ignoreChangeEvent){
				return;
			}

			// A toggle turning off does nothing; only the one turned on sets the language.
			if(value)
			{
				SystemData.Config.language = Constants.Language.Japanese;
				SystemData.Config.Apply();
				Localization.ForceRefresh();
			}
		}

		void OnChangedLanguageIsEnglish(bool value)
		{
			if(ignoreChangeEvent){
				return;
			}

			if(value)
			{
				SystemData.Config.language = Constants.Language.English;
				SystemData.Config.Apply();
				Localization.ForceRefresh();
			}
		}

		public void OnClickedDefaultButton()
		{
			// Set before the controls are updated so that their handlers don't apply the reset
			// values a second time.
			ignoreChangeEvent = true;
			//ゲームでなくシステムデータに対する定義だが、言語設定はとりあえずリセット対象にしておく
			SystemData.Config = Config.Create();
			SystemData.Config.Apply();
			bgmVolume.value = SystemData.Config.bgmVolume;
			seVolume.value = SystemData.Config.soundVolume;
			languageIsEnglish.isOn = SystemData.Config.language == Constants.Language.English;
			languageIsJapanese.isOn = SystemData.Config.language == Constants.Language.Japanese;
			Localization.ForceRefresh();
			ignoreChangeEvent = false;
		}

		public void OnClickedOpenManualButton()
		{
			Application.OpenURL("http://manual.example/mst/");
		}

		public void OnCanceled()
		{
			Destroy(gameObject);
		}
	}
}
