/*
 * An equippable item with an icon, an equipment type and status bonuses. The static map turns each
 * equipment type into the slot flags it occupies. IsUser checks the item's own shell whitelist and
 * then the shell's list of equippable types, and the item is usable only when both allow it. The
 * status sources are converted once and cached.
 */
using System.Linq;
using UnityEngine;

namespace TORVAVIA
{
    public class EquipableArticle : Article
    {
        /// <summary>
        /// 盾 combines two flags, so a shield claims both the 射撃武器 and the 腕 slots.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<EquipmentArticleType, EquipmentSlotTypes> EquipmentSlotMap =
            new System.Collections.Generic.Dictionary<EquipmentArticleType, EquipmentSlotTypes>()
            {
                { EquipmentArticleType.剣, EquipmentSlotTypes.近接武器 },
                { EquipmentArticleType.槍, EquipmentSlotTypes.近接武器 },
                { EquipmentArticleType.杖, EquipmentSlotTypes.近接武器 },
                { EquipmentArticleType.弓, EquipmentSlotTypes.射撃武器 },
                { EquipmentArticleType.鎧, EquipmentSlotTypes.体 },
                { EquipmentArticleType.服, EquipmentSlotTypes.体 },
                { EquipmentArticleType.盾, EquipmentSlotTypes.射撃武器 | EquipmentSlotTypes.腕 },
                { EquipmentArticleType.腕, EquipmentSlotTypes.腕 },
                { EquipmentArticleType.頭, EquipmentSlotTypes.頭 },
                { EquipmentArticleType.足, EquipmentSlotTypes.足 },
            };

        [SerializeField]
        Sprite icon;

        /// <summary>
        /// 装備できるShell。空のときは制限なし
        /// </summary>
        [SerializeField]
        ShellType[] users;

        /// <summary>
        /// 装備の種類
        /// </summary>
        [SerializeField]
        EquipmentArticleType equipmentType;

        [SerializeField]
        UnitStatusSource[] statuses = null;

        UnitStatus[] cache;

        public override Sprite Icon => icon;
        public EquipmentArticleType EquipmentType => equipmentType;
        /// <summary>
        /// Converted on first access and cached, so later edits to statuses are not reflected.
        /// </summary>
        public UnitStatus[] Statuses => cache ?? (cache = statuses.Select(a => a.Convert()).ToArray());

        /// <summary>
        /// A null or empty users array puts no restriction on the shell type, but the shell must
        /// still list this equipment type.
        /// </summary>
        public bool IsUser(Shell shell)
        {
            if (users != null && users.Length > 0)
            {
                if (!users.Contains(shell.ShellType))
                {
                    return false;
                }
            }

            if (!shell.EquipableTypes.Contains(EquipmentType))
            {
                return false;
            }

            return true;
        }

        public EquipmentSlotTypes SlotTypes
        {
            get
            {
                if (EquipmentSlotMap.TryGetValue(EquipmentType, out EquipmentSlotTypes slotTypes))
                {
                    return slotTypes;
                }
                // Equipment types that are not in the map get no slot flags.
                return 0;
            }
        }
    }
}
