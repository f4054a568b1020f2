/*
 * Stores progress flags as boxed values keyed by the Flag enum. For saving it converts them to and
 * from a string-keyed dictionary, using the enum's integer value as the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace TORVAVIA {
	/// <summary>
	/// フラグと、フラグに紐づく値を管理するクラス
	/// </summary>
	public class FlagManager {
		Dictionary<Flag, object> values = new Dictionary<Flag, object>();

		public FlagManager() {
		}

		public Dictionary<string,object> ToJson(){
			// Keys become the enum's integer as text, so renaming a Flag member keeps saves
			// readable but renumbering one does not.
			return this.values.ToDictionary(a => ((int)a.Key).ToString(), a => a.Value);
		}
		public void Deserialize(Dictionary<string, object> json){
			// Replaces the whole store. A non-numeric key makes Convert.ToInt32 throw, and
			// Enum.ToObject accepts integers that have no matching member.
			values = json.ToDictionary(a => (Flag)Enum.ToObject(typeof(Flag), Convert.ToInt32(a.Key)), a => a.Value);
		}

		/// <summary>
		/// 全てのフラグをクリアします
		/// </summary>
		public void Clear() {
			values.Clear();
		}

		/// <summary>
		/// ショップを閲覧したことがあるか。未読フラグとして使用する
		/// </summary>
		public bool FirstShopIsDone {
			get {
				// false is passed as the default for a flag that was never set.
				return values.TryGetValue(Flag.はじめてのショップ, false);
			}
			set {
				values[Flag.はじめてのショップ] = value;
			}
		}
		/// <summary>
		/// 魔剣ブラッドソードを手に入れる前か。ガルバが持っていることを判別に使用します。
		/// </summary>
		public bool BloodSwordIsDone {
			get {
				return values.TryGetValue(Flag.魔剣ブラッドソード, false);
			}
			set {
				values[Flag.魔剣ブラッドソード] = value;
			}
		}
		/// <summary>
		/// ガルバの最初のドラゴンメイルを持たせる前か。ガルバの装備可能判定に使用します。
		/// </summary>
		public bool DragonMailIsDone {
			get {
				return values.TryGetValue(Flag.ドラゴンメイル, false);
			}
			set {
				values[Flag.ドラゴンメイル] = value;
			}
		}
	}
}
