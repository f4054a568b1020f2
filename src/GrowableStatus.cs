/*
 * Per-unit growth values that can be summed with another set and turned into a UnitStatus for a
 * given level, growth type, equipment slot count and rank. Shell adds its job's values with Add
 * before calling ComputeStatus.
 */
using System;
using UnityEngine;

namespace TORVAVIA {
	[Serializable]
	public struct GrowableStatus {
		[SerializeField]
		int hp;
		[SerializeField]
		int mp;
		[SerializeField]
		int mpGain;
		[SerializeField]
		int attack;
		[SerializeField]
		int magic;
		[SerializeField]
		int defense;
		[SerializeField]
		int magicDefense;
		[SerializeField]
		int agile;

		/// <summary>
		/// ステータスを加算する
		/// </summary>
		public void Add(GrowableStatus value) {
			this.hp += value.hp;
			this.mp += value.mp;
			this.mpGain += value.mpGain;
			this.attack += value.attack;
			this.magic += value.magic;
			this.defense += value.defense;
			this.magicDefense += value.magicDefense;
			this.agile += value.agile;
		}

		public UnitStatus ComputeStatus(GrowType growType, int level, int equipmentSlotCount, int rank) {
			//レベル係数
			float hpB, mpB, attackB, mpGainB;
			//成長の速さ。タイプの場合は大体成長速度が1.3倍
			if (growType == GrowType.Slow) {
				attackB = 22.8f;
				mpB = 120f;
				hpB = 12f;
				mpGainB = 200f;
			} else {
				attackB = 15.2f;
				mpB = 100f;
				hpB = 8f;
				mpGainB = 200f;
			}

			var ret = new UnitStatus();
			// Each stat scales as value*(level+B-1)/B, so level 1 gives the base value and the
			// stat doubles after B more levels. For example, hp 100 on Normal (B=8) is 100 at
			// level 1 and 200 at level 9.
			ret.BaseStatus[StatusType.HP] = Mathf.FloorToInt(this.hp * (level + hpB - 1) / hpB);
			// mp*30/100 here and mpGain*10/100 below are integer divisions done before scaling, so
			// at level 1 mp 5 becomes 1 and mpGain 25 becomes 2.
			ret.BaseStatus[StatusType.MP] = Mathf.FloorToInt(this.mp * 30 / 100 * (level + mpB - 1) / mpB);
			ret.BaseStatus[StatusType.MP回復] = Mathf.FloorToInt(this.mpGain * 10 / 100 * (level + mpGainB - 1) / mpGainB);
			//装備の数によって攻撃を調整
			var weaponCorrection = equipmentSlotCount == 0 ? 1 : 2;
			var armorCorrection = equipmentSlotCount == 0 ? 1 : 3;
			ret.BaseStatus[StatusType.攻撃] = Mathf.FloorToInt(this.attack * (level + attackB - 1) / attackB / 3 * 2 / weaponCorrection);
			ret.BaseStatus[StatusType.魔攻] = Mathf.FloorToInt(this.magic * (level + attackB - 1) / attackB / 3 * 2);
			ret.BaseStatus[StatusType.防御] = Mathf.FloorToInt(this.defense * (level + attackB - 1) / attackB / 3 * 2 / 2 / armorCorrection);
			ret.BaseStatus[StatusType.魔防] = Mathf.FloorToInt(this.magicDefense * (level + attackB - 1) / attackB / 3 * 2 / 2);
			// Agility uses the MP factor and a fixed offset of 400, so agile 0 at level 1 gives
			// 400/4 = 100.
			ret.BaseStatus[StatusType.敏捷] = Mathf.FloorToInt((this.agile + 400) * (level + mpB - 1) / mpB / 4);

			//ランクアップボーナス
			if (rank > 0) {
				ret.BaseStatus[StatusType.HP] = ret.BaseStatus[StatusType.HP] * (rank + 10) / 10;
				ret.BaseStatus[StatusType.攻撃] = ret.BaseStatus[StatusType.攻撃] * (rank + 50) / 50;
				ret.BaseStatus[StatusType.魔攻] = ret.BaseStatus[StatusType.魔攻] * (rank + 50) / 50;
			}

			return ret;
		}
	}
}
