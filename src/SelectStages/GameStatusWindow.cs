/*
 * Shows the money total with a G suffix, refreshed on enable and every frame, and hides the window
 * while money is exactly zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages
{
	public class GameStatusWindow : MonoBehaviour
	{
		[SerializeField]
		private RectTransform window = default;
		[SerializeField]
		private Text money = default;

		private void Update()
		{
			this.Refresh();
		}

		private void OnEnable()
		{
			this.Refresh();
		}

		private void Refresh()
		{
			this.window.gameObject.SetActive(GameData.Instance.Money != 0);
			this.money.text = GameData.Instance.Money + "G";
		}
	}
}
