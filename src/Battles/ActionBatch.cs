/*
 * Plays one main engage action together with the counter actions it triggered, in order. The
 * constructor queues the main action first, then one action per counter, and starts an effect load
 * for each. Process executes all actions up front, plays the main cast effect and waits for
 * pending loads. It then drains the queue one action at a time, starting the next once the current
 * effect is visible or finished. It ends when the queue is empty and no effect is still playing,
 * then runs the battle's post-action coroutine for the main action.
 */
using System.Collections;
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;
using ReactionParameter = TORVAVIA.Battles.ReactionParameter;

namespace TORVAVIA.Battles
{
	/// <summary>
	/// 連続して行動を行う
	/// </summary>
	public class ActionBatch
	{
		/// <summary>
		/// 参照中の戦闘
		/// </summary>
		private readonly Battle battle;

		/// <summary>
		/// エフェクト再生中の行動数
		/// </summary>
		private int playingActionCount;

		/// <summary>
		/// 主行動
		/// </summary>
		private EngageAction mainAction;

		/// <summary>
		/// 行動キュー
		/// </summary>
		private List<EngageAction> actionQueue = new List<EngageAction>();

		/// <summary>
		/// ロードタスク
		/// </summary>
		private Dictionary<Battles.Action, ResourceLoader<AbilityEffect>> loadTasks = new Dictionary<Battles.Action, ResourceLoader<AbilityEffect>>();

		/// <summary>
		/// 次のキューを実行できるかどうか
		/// </summary>
		private bool acceptNextAction = true;

		/// <summary>
		/// 連続行動を生成する
		/// </summary>
		/// <param name="action">主行動</param>
		public ActionBatch(EngageAction action)
		{
			this.mainAction = action;
			this.battle = action.Unit.Battle;
			this.actionQueue.Add(action);
			EngageExpectation.Result engageResult = action.engageResult;
			foreach (var it in engageResult.counters) {
				if (it.Value.Type == EngageAbilityType.Attack) {
					// A counter attack plays at the main actor's position; other counter types use
					// the countering unit's own position.
					EngageAction engageAction = new EngageAction(it.Key, it.Value, action.Unit.position, null);
					this.actionQueue.Add(engageAction);
				} else {
					EngageAction engageAction = new EngageAction(it.Key, it.Value, it.Key.position, null);
					this.actionQueue.Add(engageAction);
				}
			}
			foreach (EngageAction x in this.actionQueue) {
				// Keyed by action and read back in Process, where a null loader means the action
				// has no effect to play.
				this.loadTasks.Add(x, x.engageExpectation.attacker.ability.LoadAbilityEffectAsync());
			}
		}

		/// <summary>
		/// 連続行動を実行する
		/// </summary>
		public IEnumerator Process()
		{
			Dictionary<Battles.Action, EffectParameter> effectParameters = new Dictionary<Battles.Action, EffectParameter>();
			foreach (EngageAction action in this.actionQueue) {
				// Damage is resolved for every action before any effect plays, so each outcome is
				// fixed before it is shown.
				DamageResult result = action.Execute();
				EffectParameter param = new EffectParameter(action.engageExpectation.attacker, result, action.position);
				effectParameters.Add(action, param);
			}
			EffectParameter mainParameter = effectParameters[this.actionQueue[0]];
			// 先に詠唱エフェクトを表示する
			yield return mainParameter.PlayCastEffect();
			// 待つ必要があるエフェクトリソースのロード操作が終わるのを待つ
			foreach (var it in this.loadTasks) {
				if (it.Value != null) {
					if (it.Value.keepWaiting) {
						yield return it.Value;
					}
				}
			}
			// 全ての行動を実行し終わるまで待つ
			while (this.actionQueue.Count > 0 || this.playingActionCount > 0) {
				yield return null;
				if (this.acceptNextAction && this.actionQueue.Count > 0) {
					this.acceptNextAction = false;
					EngageAction action = this.actionQueue[0];
					this.actionQueue.RemoveAt(0);
					bool doneCallback = false;
					// The doneCallback guard lets only one of the visible or finished callbacks
					// release the next action, while playingActionCount still drops once when the
					// effect ends.
					System.Action afterEffectCallback = () => {
						if (!doneCallback) {
							doneCallback = true;
							this.acceptNextAction = true;
						}
						this.playingActionCount--;
					};
					// Counted before any path can call afterEffectCallback, which takes it off
					// again, whether or not an effect plays.
					this.playingActionCount++;
					ResourceLoader<AbilityEffect> loader = this.loadTasks[action];
					if (loader == null) {
						// エフェクトが無いときは、描画が終わったものとして次の行動へ
						afterEffectCallback();
						continue;
					}
					AbilityEffect effect = loader.Asset;
					if (effect == null) {
						// ロードできなかった時
						afterEffectCallback();
					} else {
						System.Action afterVisibleCallback;
						// When more actions wait, the next may start as soon as this effect is
						// visible, overlapping the two; for the last action nothing needs
						// releasing early.
						if (this.actionQueue.Count > 0) {
							afterVisibleCallback = () => {
								if (doneCallback) {
									return;
								}
								// エフェクトが表示されたら次の行動へ
								doneCallback = true;
								this.acceptNextAction = true;
							};
						} else {
							// 表示待ち不要
							afterVisibleCallback = () => {
							};
						}
						effect.PlayEffect(afterVisibleCallback, afterEffectCallback,
							effectParameters[action]);
					}
				}
			}
			yield return Battle.Instance.OnFinishedActionCoroutine(this.mainAction);
		}

		/// <summary>
		/// 反応リストを取得する
		/// </summary>
		public List<ReactionParameter> Reactions {
			get { return this.mainAction.Reactions; }
		}
	}
}
