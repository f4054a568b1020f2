/*
 * Abstract ScriptableObject base shared by data assets such as Job and Shell.
 */
using UnityEngine;

namespace TORVAVIA {
	/// <summary>
	/// ゲーム内の要素の基底クラス。ScriptableObjectかStructのみ継承可能
	/// </summary>
	public abstract class Entity : ScriptableObject {
		protected Entity() {
		}
	}
}
