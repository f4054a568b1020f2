/*
 * Per-cell battle data: terrain flags with a derived movement type, a base cost, a half-up flag, a
 * timed state, per-party zone-of-control bits and effect object references. Cell is a struct, so
 * changes must be made on the stored element and not on a copy. GetCost and the area checks
 * combine these values. GetDistance measures cells on a grid where half-up adds half a row.
 */
using System;
using UnityEngine;

namespace TORVAVIA
{
	public struct Cell
	{
		CellTypes type;

		/// <summary>
		/// 移動タイプ
		/// </summary>
		CellTypes move_type;

		int cost;

		bool halfUp;


		const float StateDurationSeconds = 3f;
		CellState state;
		float modifiedStateTime;

		int zoc;

		public void AppendType(CellTypes types)
		{
			type |= types;
			RefreshMoveType();
		}

		public void SetType(CellTypes types)
		{
			type = types;
			RefreshMoveType();
		}

		/// <summary>
		/// Keeps move_type in step with type using the priority Void, Wall, High, Air, Water,
		/// Magma, then Land; for example, Water plus Air yields Air.
		/// </summary>
		void RefreshMoveType()
		{
			if((type & CellTypes.Void) != 0)
			{
				move_type = CellTypes.Void;
				return;
			}
			if((type & CellTypes.Wall) != 0)
			{
				move_type = CellTypes.Wall;
				return;
			}
			if((type & CellTypes.High) != 0)
			{
				move_type = CellTypes.High;
				return;
			}
			if((type & CellTypes.Air) != 0)
			{
				move_type = CellTypes.Air;
				return;
			}
			if((type & CellTypes.Water) != 0)
			{
				move_type = CellTypes.Water;
				return;
			}
			if((type & CellTypes.Magma) != 0)
			{
				move_type = CellTypes.Magma;
				return;
			}

			move_type = CellTypes.Land;
		}

		public bool GetZoc(PartyType party)
		{
			// There is one bit per party, indexed by its enum value; a value of 2 tests bit 0b100.
			return (zoc & (1 << (int)party)) != 0;
		}

		public void SetZoc(PartyType party)
		{
			zoc |= (1 << (int)party);
		}

		public void ResetZoc()
		{
			zoc = 0;
		}

		public CellState State
		{
			get
			{
				// A set state lasts 3 seconds of battle time; after that, reads return Default
				// while the stored value stays unchanged.
				if(Battle.Instance.Time - modifiedStateTime > StateDurationSeconds)
				{
					return CellState.Default;
				}
				return state;
			}
			set
			{
				state = value;
				modifiedStateTime = Battle.Instance.Time;
			}
		}

		GameObject fireEffect;
		GameObject healEffect;
		GameObject shrineEffect;

		public GameObject FireEffect { get { return fireEffect; } set { fireEffect = value; } }
		public GameObject HealEffect { get { return healEffect; } set { healEffect = value; } }
		public GameObject ShrineEffect { get { return shrineEffect; } set { shrineEffect = value; } }

		public int Cost { private get { return cost; } set { cost = value; } }
		public CellTypes MoveType { get { return move_type; } private set { move_type = value; } }
		public bool HalfUp { get { return halfUp; } set { halfUp = value; } }

		/// <summary>
		/// 敵対パーティーのZOCがあれば、＋1したコストを返す。
		/// </summary>
		public int GetCost(PartyType party, CellTypes properCellTypes)
		{
			var cost = Cost;
			// Proper terrain always costs 1. For example, Cost 3 on terrain that is not proper,
			// for a Friend on an enemy ZOC cell, gives 4.
			if((properCellTypes & MoveType) != 0) cost = 1;// 得意地形

			if(party == PartyType.Friend)
			{
				return cost + (GetZoc(PartyType.Enemy)? 1: 0);
			}
			else if(party == PartyType.Enemy)
			{
				return cost + (GetZoc(PartyType.Friend)? 1: 0);
			}
			return cost;
		}

		public bool IsHealArea
		{
			get
			{
				// State reads as Default once the set state has expired.
				if(State == CellState.Heal) return true;
				return ((type & CellTypes.Heal) == CellTypes.Heal);
			}
		}

		public bool IsFireArea
		{
			get
			{
				if(State == CellState.Fire) return true;
				return ((type & CellTypes.Fire) == CellTypes.Fire);
			}
		}

		public bool IsWall
		{
			get
			{
				return ((type & CellTypes.Wall) == CellTypes.Wall);
			}
		}

		public bool IsLand
		{
			get
			{
				// Unlike the other checks, this reads the derived MoveType, so a Water and Air
				// cell is not land while IsWater still holds.
				return (MoveType & CellTypes.Land) == CellTypes.Land;
			}
		}

		public bool IsShrineArea
		{
			get
			{
				return ((type & CellTypes.Shrine) == CellTypes.Shrine);
			}
		}

		public bool IsWater
		{
			get
			{
				return ((type & CellTypes.Water) == CellTypes.Water);
			}
		}

		public static int GetDistance(Point2 a, bool halfUpA, Point2 b, bool halfUpB)
		{
			// x距離は、位置が同じなら距離は0
			var dx = Mathf.Abs(a.x - b.x);

			// y距離は、位置が同じなら距離は0
			var p = a.y * 2 + (halfUpA? 1: 0);
			var q = b.y * 2 + (halfUpB? 1: 0);

			// Half-row offsets count only when the cells share a column. In the same column, p 0
			// and q 3 give a distance of 2; in columns 1 and 2, p 0 and q 1 give 1.
			var dy = Mathf.Abs(p - q)/2;
			if(dx == 0)
			{
				dy += (Mathf.Abs(p - q) % 2);
			}

			return dx + dy;
		}
	}
}
