using UnityEngine;

namespace TORVAVIA.Adventures
{
	/// <summary>
	/// アドベンチャー専用スクリプト
	/// </summary>
	public abstract class AdventureScript : GameScript
	{
		/// <summary>
		/// スチルをセットする
		/// </summary>
		/// <param name="sprite">スチル画像</param>
		protected void SetStill(Sprite sprite)
		{
			// Relies on an Adventure scene being loaded; Instance is null otherwise.
			Adventure.Instance.SetStillImage(sprite);
		}
	}
}
