/*
 * In Start, the view destroys itself and shows an OK dialog with a fixed message saying in-app
 * purchases are not supported. Its handlers cancel by destroying the view or start the unlock
 * purchase through PurchaseManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TORVAVIA;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	public class PurchaseView : MonoBehaviour
	{
		[SerializeField]
		private Button purchaseButton;

		[SerializeField]
		private Text nameLabel;

		[SerializeField]
		private Text descriptionLabel;

		[SerializeField]
		private Text priceLabel;

		[SerializeField]
		private Text buttonText;

		[SerializeField]
		private GameObject window;

		/// <summary>
		/// Start runs as a coroutine that does its work and ends at once.
		/// </summary>
		private IEnumerator Start()
		{
			UnityEngine.Object.Destroy(base.gameObject);
			UIResource.Instance.CreateOkDialog("アプリ内課金に対応していません", "ok", null);
			yield break;
		}

		public void OnCanceled()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}

		public void OnClickedPurchaseButton()
		{
			PurchaseManager.Instance.StartPurchaseUnlockStageItem();
		}
	}
}
