using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// 音楽アセットをタイトル付きで扱う
	/// </summary>
	public class TitledMusic : Music
	{
		/// <summary>
		/// タイトル
		/// </summary>
		[SerializeField]
		private string title;

		/// <summary>
		/// タイトルを取得する
		/// </summary>
		public string Title {
			// Returns the serialized value as set on the asset, which may be null if never
			// assigned.
			get { return this.title; }
		}
	}
}
