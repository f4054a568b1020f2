using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// UIに必要なものをまとめて扱う
	/// </summary>
	public class UIResource : ScriptableObject
	{
		/// <summary>
		/// インスタンス
		/// </summary>
		private static UIResource instance;

		/// <summary>
		/// 確認ダイアログプレハブ
		/// </summary>
		[SerializeField]
		private GameObject confirmDialogPrefab;

		/// <summary>
		/// OKダイアログプレハブ
		/// </summary>
		[SerializeField]
		private GameObject okDialogPrefab;

		/// <summary>
		/// 告知プレハブ
		/// </summary>
		[SerializeField]
		private GameObject noticePrefab;

		/// <summary>
		/// 選択ダイアログプレハブ
		/// </summary>
		[SerializeField]
		private GameObject selectDialogPrefab;

		/// <summary>
		/// ゴーストリストプレハブ
		/// </summary>
		public GameObject ghostListPrefab;

		/// <summary>
		/// インスタンスを取得する
		/// </summary>
		public static UIResource Instance {
			// Loaded lazily from a Resources asset named UIResource on first access and cached; if
			// the asset is missing, Resources.Load returns null and the next access tries again.
			get { return instance ?? (instance = Resources.Load<UIResource>("UIResource")); }
		}

		/// <summary>
		/// 確認ダイアログを作って表示する
		/// </summary>
		/// <param name="message">メッセージ。表示不要なときはnull</param>
		/// <param name="submitText">実行ボタンの表示名</param>
		/// <param name="cancelText">取消ボタンの表示名</param>
		/// <param name="onSubmitted">実行時に呼ばれる処理</param>
		/// <param name="onCanceled">取消時に呼ばれる処理</param>
		/// <param name="acceptBackKey">取消アクションが実行できるかどうか</param>
		/// <returns>作ったダイアログ</returns>
		public ConfirmDialog CreateConfirmDialog(string message, string submitText, string cancelText,
			Action onSubmitted, Action onCanceled = null,
			bool acceptBackKey = true)
		{
			// Each call instantiates a fresh dialog from the prefab, so callers own the returned
			// instance and repeated calls stack dialogs.
			GameObject go = Instantiate(this.confirmDialogPrefab);
			ConfirmDialog dialog = go.GetComponent<ConfirmDialog>();
			dialog.Show(message, submitText, cancelText, onSubmitted, onCanceled, acceptBackKey);
			return dialog;
		}

		/// <summary>
		/// OKダイアログを作って表示する
		/// </summary>
		/// <param name="message">メッセージ。表示不要なときはnull</param>
		/// <param name="submitText">実行ボタンの表示名</param>
		/// <param name="onSubmitted">実行時に呼ばれる処理</param>
		/// <returns>作ったダイアログ</returns>
		public ConfirmDialog CreateOkDialog(string message, string submitText, Action onSubmitted = null)
		{
			GameObject go = Instantiate(this.okDialogPrefab);
			ConfirmDialog dialog = go.GetComponent<ConfirmDialog>();
			// The same callback is passed for both submit and cancel, so the back key runs
			// onSubmitted just as the button does; no cancel label is shown.
			dialog.Show(message, submitText, null, onSubmitted, onSubmitted, true);
			return dialog;
		}

		/// <summary>
		/// 告知ダイアログを作って表示する
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <param name="onSubmitted">実行時に呼ばれる処理</param>
		/// <returns>作ったダイアログ</returns>
		public ConfirmDialog CreateNotice(string message, Action onSubmitted = null)
		{
			GameObject go = Instantiate(this.noticePrefab);
			ConfirmDialog dialog = go.GetComponent<ConfirmDialog>();
			// A notice has no button labels at all; submit and cancel both run onSubmitted, and
			// the back key is always accepted.
			dialog.Show(message, null, null, onSubmitted, onSubmitted, true);
			return dialog;
		}

		/// <summary>
		/// 選択ダイアログを作って表示する
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <param name="buttons">表示する選択肢</param>
		/// <param name="onSubmitted">選択時に呼ばれる処理</param>
		/// <param name="onCancled">キャンセル時に呼ばれる処理</param>
		/// <returns>作ったダイアログ</returns>
		public SelectDialog CreateSelectDialog(string message, List<string> buttons, Action<int> onSubmitted,
			Action onCancled)
		{
			GameObject go = Instantiate(this.selectDialogPrefab);
			SelectDialog dialog = go.GetComponent<SelectDialog>();
			// The back key is accepted only when a cancel handler was given, so a null onCancled
			// makes the dialog dismissable only by choosing an option.
			dialog.Show(message, buttons, onSubmitted, onCancled, onCancled != null);
			return dialog;
		}
	}
}
