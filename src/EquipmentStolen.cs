/*
 * Takes one random equipped article off the target by clearing its slot. The article is added to
 * the battle's dropped articles, and an EquipmentStolen event carrying the target's shell type is
 * recorded. When nothing is equipped it only logs, and the state scores zero harm.
 */
using TORVAVIA.Battles;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace TORVAVIA
{
    public class EquipmentStolen : State
    {
        public override string DisplayName => "盗む";
        public override StateTypes Type => StateTypes.Debuff;

        public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args)
        {
        }

        public override void OnCreated(Unit target, Dictionary<string, object> args)
        {
            var equipped = target.Ghost.EquipArticles.Where(a => a != null).ToList();
            if (equipped.Count > 0)
            {
                // The maximum is exclusive, so the pick stays within the filled slots.
                var article = equipped[Random.Range(0, equipped.Count)];
                var articleIndex = target.Ghost.EquipArticles.ToList().IndexOf(article);
                target.Ghost.EquipArticles[articleIndex] = null;
                // The article is kept in the battle's dropped list rather than discarded.
                target.Battle.DroppedArticles.Add(article);
                // The event is recorded only on a successful steal, never on the empty branch.
                target.Battle.Context.Add(Battles.EventType.EquipmentStolen, target.Ghost.Shell.ShellType);
                Debug.Log(article.name + "を盗んだ");
            }
            else
            {
                Debug.Log("盗めない");
            }
        }

        public override float GetHarmScore(Unit target, Dictionary<string, object> args)
        {
            return 0;
        }

        public override string BuildLabel(Dictionary<string, object> args)
        {
            return DisplayName;
        }
    }
}
