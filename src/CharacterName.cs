/*
 * Holds inspector-set male and female name lists in an asset loaded from Resources by the name
 * used in Load and LoadAsync. It picks a random name for a given sex and avoids names already in
 * use whenever another candidate remains.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace TORVAVIA {
	public class CharacterName : ScriptableObject {
		[SerializeField]
		TextAsset textAsset;
		[SerializeField]
		string[] maleNames;
		[SerializeField]
		string[] femaleNames;

		public static CharacterName Load() {
			return Resources.Load<CharacterName>("CharacterName");
		}
		/// <summary>
		/// 非同期でアセットを取得します
		/// </summary>
		/// <returns>アセット取得中に使いたい値が入ったオブジェクト</returns>
		public static ResourceLoader<CharacterName> LoadAsync() {
			return new ResourceLoader<CharacterName>("CharacterName");
		}

		/// <summary>
		/// ランダムに名前を選択します
		/// </summary>
		/// <param name="sex">性別</param>
		/// <param name="exceptNames">候補に上げない名前</param>
		public string Choice(SexType sex, List<string> exceptNames) {
			var names = new List<string>();
			//性別でリストを取得
			if (sex == SexType.Male) {
				names.AddRange(maleNames);
			} else if (sex == SexType.Female) {
				names.AddRange(femaleNames);
			} else {
			}
			//重複しない名前一覧
			var originalNames = names.Except(exceptNames).ToList();
			// If every candidate is excluded, the full list is reused so a name still comes back.
			// Except also drops duplicates, so with male names A, A, B and A excluded, only B can
			// be chosen.
			if (originalNames.Count > 0) {
				names = originalNames;
			}
			return names[Random.Range(0, names.Count)];
		}
	}
}
