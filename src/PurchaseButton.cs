/*
 * Removes its own GameObject in Start, and OnClicked instantiates the purchase view prefab.
 */
using System;
using TORVAVIA;
using UnityEngine;

namespace TORVAVIA
{
	public class PurchaseButton : MonoBehaviour
	{
		[SerializeField]
		private GameObject purchaseViewPrefab;

		private void Start()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}

		public void OnClicked()
		{
			UnityEngine.Object.Instantiate<GameObject>(this.purchaseViewPrefab);
		}
	}
}
