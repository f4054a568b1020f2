/*
 * Removes fallen units from the given list and credits experience when a friendly actor destroyed
 * enemies. It then plays each destruction in turn: camera move, effect, object destruction,
 * treasure and soul crystal placement, and a one-time tip dialog. Finally, when enemies fell and
 * experience was recorded, it shows a reward view and waits for its callback. The units list
 * passed in is modified in place.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace TORVAVIA.Battles
{
    public static class CheckDestroy {
        public static IEnumerator ExecuteCoroutine(Unit currentUnit, List<Unit> units) {
            if (currentUnit) {
                // A summoned unit credits its owner, so experience goes to the owning unit.
                currentUnit = currentUnit.Owner ? currentUnit.Owner : currentUnit;
            }
            else {
                currentUnit = null;
            }
            var destroyedUnits = new List<Unit>();
            foreach (var a in units) {
                // A unit at zero HP has its LP set to zero before ShouldDestroy is read.
                if (a.HP == 0) {
                    a.SetLPZero();
                }
                if (a.ShouldDestroy) {
                    destroyedUnits.Add(a);
                }
                else if (a.Owner && a.Owner.Dying) {
                    destroyedUnits.Add(a);
                    a.Battle.Log.AppendLine(Localization.Get(a.Ghost.Name) + "は力尽きた");
                }
            }
            // Removal happens after the scan so the list is not modified while it is being
            // enumerated.
            foreach (var a in destroyedUnits) {
                units.Remove(a);
            }

            bool rewardExist = false;
            Unit[] friends = null;
            var previousLevels = new IntDictionary<Unit>();
            var totalExps = new IntDictionary<Unit>();
            // Experience is tracked only when the acting unit is friendly. friends holds the actor
            // first, then every other living, unowned friendly unit.
            if (currentUnit && currentUnit.Party == PartyType.Friend) {
                var secondUnits = currentUnit.Battle.AllUnits
                    .Where(a => a.Owner == null)
                    .Where(a => a.Party == PartyType.Friend)
                    .Where(a => a != currentUnit)
                    .Where(a => !a.Dying);
                friends = new[] { currentUnit }.Concat(secondUnits).ToArray();
                foreach (var a in friends) {
                    previousLevels[a] = a.Ghost.Level;
                }
            }

            int money = 0;
            var drops = new List<Article>();
            foreach (var currentProcessedUnit in destroyedUnits) {
                if (currentProcessedUnit.Party == PartyType.Enemy) {
                    rewardExist = true;
                    if (friends != null) {
                        foreach (var friend in friends) {
                            // Example: a reward of 15 becomes 7 for anyone other than the actor,
                            // and any result below 1 is raised to 1. Each listed friend therefore
                            // gains at least 1 per destroyed enemy.
                            int addingExp = currentProcessedUnit.GetRewardExperience(friend.Ghost.Level);
                            if (friend != currentUnit) {
                                addingExp /= 2;
                            }
                            addingExp = Mathf.Max(addingExp, 1);
                            friend.Ghost.Experience += addingExp;
                            totalExps[friend] += addingExp;
                            friend.Ghost.TryLevelUp();
                        }
                    }
                }
            }

            // Each destroyed unit costs at least 1.5 seconds of waiting, plus any dialog time.
            foreach (var unit in destroyedUnits) {
                unit.Battle.EyeTarget.MoveTo(unit.transform.position);
                yield return new WaitForSeconds(1f);
                unit.PlayDamageMotion();
                BattleResource.Instance.CreateDestroyEffect(unit.PivotPosition);
                Object.Destroy(unit.gameObject);
                if (unit.Party == PartyType.Enemy) {
                    int rewardMoney = unit.GenerateRewardMoney();
                    var rewardDrops = unit.Ghost.Shell.ChoiceDropsAtEnemy();
                    if (rewardDrops.Count > 0 || rewardMoney > 0) {
                        unit.Battle.TreasureManager.TryAdd(unit.position, rewardDrops, rewardMoney);
                    }
                }
                bool createdSoulCrystal = false;
                // A destroyed unit whose ghost is in the battle slave list leaves a soul crystal
                // at its position.
                if (GameData.Instance.BattleSlaves.Contains(unit.Ghost)) {
                    unit.Battle.SoulManager.TryAdd(unit.position);
                    createdSoulCrystal = true;
                }
                yield return new WaitForSeconds(0.5f);
                // The tip appears once, guarded by a persisted flag, and blocks until OK is
                // pressed.
                if (createdSoulCrystal && !SystemData.ExplainedSoulCrystal) {
                    SystemData.ExplainedSoulCrystal = true;
                    bool processingDialog = true;
                    UIResource.Instance.CreateOkDialog("Tips" + System.Environment.NewLine + "味方が力尽きると、次のステージまで戦線を離脱します" + System.Environment.NewLine + "また、この時に残るソウルクリスタルは" + System.Environment.NewLine + "取得するとパラメータが全快する特殊なアイテムです", "ok", () => {
                        processingDialog = false;
                    });
                    while (processingDialog) {
                        yield return null;
                    }
                }
            }

            if (rewardExist) {
                if (totalExps.Any(a => a.Value != 0) || money > 0 || drops.Count > 0) {
                    bool processingExperienceView = true;
                    // The coroutine does not end until the reward view calls back.
                    currentUnit.Battle.ShowRewardView(
                        totalExps,
                        previousLevels,
                        friends,
                        money,
                        drops.ToArray(),
                        () => {
                            processingExperienceView = false;
                        }
                    );
                    while (processingExperienceView) {
                        yield return null;
                    }
                }
            }
        }
    }
}
