/*
 * On creation, one randomly chosen equipped article is destroyed by clearing its slot. Nothing
 * happens when no slot is filled, and the state scores zero harm.
 */
using TORVAVIA.Battles;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace TORVAVIA
{
    public class EquipmentBroken : State
    {
        public override string DisplayName => "装備破壊";
        public override StateTypes Type => StateTypes.Debuff;

        public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args)
        {
        }

        public override void OnCreated(Unit target, Dictionary<string, object> args)
        {
            var equipped = target.Ghost.EquipArticles.Where(a => a != null).ToList();
            if (equipped.Count > 0)
            {
                // The int overload of Random.Range excludes the maximum, so the index stays within
                // 0..Count-1.
                var article = equipped[Random.Range(0, equipped.Count)];
                // IndexOf returns the first slot holding this article, so if the same article sits
                // in two slots, only the first one is cleared.
                var articleIndex = target.Ghost.EquipArticles.ToList().IndexOf(article);
                target.Ghost.EquipArticles[articleIndex] = null;
                Debug.Log(article.name + "を破壊");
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
