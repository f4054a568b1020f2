/*
 * Runs an engage action's batch, then a follow-up batch for each reaction the main action
 * recorded. Reactions are read only after the main batch finishes, each runs to completion in
 * turn, and reactions yielding no action are skipped.
 */
using System.Collections;
using UnityEngine;
using ReactionParameter = TORVAVIA.Battles.ReactionParameter;

namespace TORVAVIA.Battles
{
	/// <summary>
	/// 反応も含めた連続行動を処理する
	/// </summary>
	public class ActionBatchProcessor
	{
		/// <summary>
		/// 実行中の連続行動
		/// </summary>
		private readonly ActionBatch actionBatch;

		/// <summary>
		/// 特技の使用者
		/// </summary>
		private readonly Action mainAction;

		/// <summary>
		/// 連続行動処理を生成する
		/// </summary>
		/// <param name="action">特技使用者</param>
		public ActionBatchProcessor(EngageAction action)
		{
			this.actionBatch = new ActionBatch(action);
			this.mainAction = action;
		}

		/// <summary>
		/// 実行する
		/// </summary>
		public IEnumerator Execute()
		{
			yield return this.actionBatch.Process();
			foreach (ReactionParameter param in this.actionBatch.Reactions) {
				EngageAction action = param.TryGenerateAction();
				if (action != null) {
					ActionBatch batch = new ActionBatch(action);
					yield return batch.Process();
				}
			}
		}
	}
}
