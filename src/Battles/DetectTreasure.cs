/*
 * Lets a living friendly unit pick up treasure on its cell. Money gets a 20% bonus under the gold
 * detection power. The code plays a jingle, adds the articles and money to the battle's dropped
 * totals, and shows a reward view until it is dismissed.
 */
using System.Linq;
using System.Collections;


namespace TORVAVIA.Battles
{
    using UnityEngine;


    public static class DetectTreasure
    {
        public static IEnumerator TryExecuteCoroutine(Unit unit)
        {
            if (unit.Dying)
            {
                return null;
            }
            if (unit.Party != PartyType.Friend)
            {
                return null;
            }
            var treasure = unit.Battle.TreasureManager.TryDig(unit.position.x, unit.position.y);
            if (treasure == null)
            {
                return null;
            }
            int money = treasure.Money;
            if ((unit.ComputeStatus().SpecialPowerTypes & SpecialPowerTypes.デテクトゴールド) != 0)
            {
                // Multiplying before dividing keeps the fraction: 55 money becomes 55 * 120 / 100
                // = 66.
                money = money * 120 / 100;
            }
            return ExecuteCoroutine(unit.Battle, treasure.Articles.ToArray(), money);
        }

        public static IEnumerator ExecuteCoroutine(Battle battle, Article[] treasures, int money)
        {
            var loader = new ResourceLoader<AudioClip>("Jingle/item_get");
            // Waits for the jingle to load before playing it.
            yield return loader;
            var sound = loader.Asset;
            SoundManager.Instance.Play(sound);

            if (treasures != null)
            {
                foreach (var a in treasures)
                {
                    battle.DroppedArticles.Add(a);
                }
            }
            battle.DroppedMoney += money;

            bool processingRewardView = true;
            // With null experience data, the view shows only money and items.
            battle.ShowRewardView(
                null,
                null,
                null,
                money,
                treasures,
                () =>
                {
                    processingRewardView = false;
                }
            );
            while (processingRewardView)
            {
                yield return null;
            }
        }
    }
}
