using System;
using UnityEngine;

namespace TORVAVIA.Adventures
{
	/// <summary>
	/// アドベンチャービルダー
	/// </summary>
	public class Builder
	{
		/// <summary>
		/// プレハブを取得する
		/// </summary>
		public GameObject prefab;

		/// <summary>
		/// コールバックを取得する
		/// </summary>
		public Action callback;
	}
}
