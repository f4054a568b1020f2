/*
 * Tracks treasure chests on the battlefield by cell, in one map for unopened chests and one for
 * opened chests. TryAdd drops a chest onto the nearest land cell at or below the spawn cell and
 * merges contents into an unopened chest already there; TryDig opens the chest at a cell and moves
 * it to the opened map.
 */
namespace TORVAVIA.Battles
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class TreasureManager
    {
        readonly Battle battle;

        Dictionary<Point2, Treasure> treasures = new Dictionary<Point2, Treasure>();
        Dictionary<Point2, Treasure> openedTreasures = new Dictionary<Point2, Treasure>();

        public TreasureManager(Battle battle)
        {
            this.battle = battle;
        }

        public bool TryAdd(Point2 spawnPosition, List<Article> articles, int money = 0)
        {
            var pos = spawnPosition;
            // From a non-land cell the search steps y down one at a time until it finds land or
            // passes below zero.
            if (!battle.BattleField.Cells[pos.x, pos.y].IsLand)
            {
                while (true)
                {
                    pos.y--;
                    if (pos.y < 0)
                    {
                        break;
                    }
                    else if (battle.BattleField.Cells[pos.x, pos.y].IsLand)
                    {
                        break;
                    }
                }
                // With no land below, a chest is still spawned at the original cell and falls
                // toward y -1 as a visual. It is destroyed after 10 seconds, and the call returns
                // false so the contents are not kept.
                if (pos.y < 0)
                {
                    var obj = UnityEngine.Object.Instantiate(BattleResource.Instance.TreasurePrefab, StageUtil.GetUnitFootPosition(spawnPosition.x, spawnPosition.y), Quaternion.identity, battle.BattleField.transform);
                    var treasure = obj.GetComponent<Treasure>();
                    treasure.TryFall(pos);
                    UnityEngine.Object.Destroy(obj, 10);
                    return false;
                }
            }

            // A new drop on a cell replaces the opened chest there; this, with TryDig moving
            // entries the other way, keeps a cell out of both maps at once, so neither Add meets a
            // duplicate key.
            Treasure tresurewithOpened;
            if (openedTreasures.TryGetValue(pos, out tresurewithOpened))
            {
                UnityEngine.Object.Destroy(tresurewithOpened.gameObject);
                openedTreasures.Remove(pos);
            }

            Treasure unopenedTreasure;
            // Contents merge into an existing unopened chest without a new fall; a new chest
            // spawns at the original cell and falls to the landing cell, which is its key.
            if (treasures.TryGetValue(pos, out unopenedTreasure))
            {
                if (articles != null)
                {
                    unopenedTreasure.Articles.AddRange(articles);
                }
                unopenedTreasure.Money += money;
            }
            else
            {
                var obj = UnityEngine.Object.Instantiate(BattleResource.Instance.TreasurePrefab, StageUtil.GetUnitFootPosition(spawnPosition.x, spawnPosition.y), Quaternion.identity, battle.BattleField.transform);
                unopenedTreasure = obj.GetComponent<Treasure>();
                treasures.Add(pos, unopenedTreasure);

                if (articles != null)
                {
                    unopenedTreasure.Articles.AddRange(articles);
                }
                unopenedTreasure.Money += money;

                unopenedTreasure.TryFall(pos);
            }

            return true;
        }

        /// <summary>
        /// Returns null when no unopened chest is at the cell, including when the chest there is
        /// already opened.
        /// </summary>
        public Treasure TryDig(int x, int y)
        {
            var pos = new Point2(x, y);
            Treasure treasure = null;
            if (treasures.TryGetValue(pos, out treasure))
            {
                treasures.Remove(pos);
                openedTreasures.Add(pos, treasure);
                treasure.Open();
                return treasure;
            }
            else
            {
                return null;
            }
        }
    }
}
