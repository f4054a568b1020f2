/*
 * Gathers the attack traits set on one attack: element, factor and anti-family bit flags, plus two
 * lists of add-on effects. Add merges another status into this one, so several sources can be
 * summed into one status. The list getters create empty lists on demand, while the count getters
 * report zero without allocating.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
    [System.Serializable]
    public class AttackStatus
    {
        [SerializeField, BitMask]
        private ElementTypes elements;

        [SerializeField, BitMask]
        private FactorTypes factors;

        [SerializeField, BitMask]
        private FamilyTypes antiFamilies;

        [SerializeField]
        private List<Addition> additions;

        [SerializeField]
        private List<Addition> recoils;

        /// <summary>属性を取得します</summary>
        public ElementTypes Elements { get { return this.elements; } }

        /// <summary>要素を取得及び、設定します</summary>
        public FactorTypes Factors
        {
            get { return this.factors; }
            set { this.factors = value; }
        }

        /// <summary>対獣族を取得します</summary>
        public FamilyTypes AntiFamilies { get { return this.antiFamilies; } }

        /// <summary>効果リストを取得します</summary>
        public List<Addition> Additions { get { return this.additions ?? (this.additions = new List<Addition>()); } }

        /// <summary>効果の生成数を取得します</summary>
        public int AdditionCount { get { return this.additions == null ? 0 : this.additions.Count; } }

        /// <summary>効果リストを取得します</summary>
        public List<Addition> Recoils { get { return this.recoils ?? (this.recoils = new List<Addition>()); } }

        /// <summary>効果の生成数を取得します</summary>
        public int RecoilCount { get { return this.recoils == null ? 0 : this.recoils.Count; } }

        /// <summary>指定のステータスを加算します</summary>
        public void Add(AttackStatus src)
        {
            // Flags are merged with bitwise OR, so a flag set on either side stays set and nothing
            // is ever cleared.
            this.elements |= src.elements;
            this.factors |= src.factors;
            this.antiFamilies |= src.antiFamilies;
            // Skipping empty or null source lists avoids creating an empty list on this side. The
            // appended Addition objects are the same instances as the source's, not copies.
            if (src.additions != null && 0 < src.additions.Count)
            {
                this.Additions.AddRange(src.additions);
            }
            if (src.recoils != null && 0 < src.recoils.Count)
            {
                this.Recoils.AddRange(src.recoils);
            }
        }
    }
}
