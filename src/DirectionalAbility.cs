/*
 * An active ability that hands over to one of four abilities according to the direction from the
 * attacker to the target cell.
 */
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA
{
	public class DirectionalAbility : ActiveEngageAbility
	{
		[SerializeField] private ActiveEngageAbility northAbility;
		[SerializeField] private ActiveEngageAbility southAbility;
		[SerializeField] private ActiveEngageAbility westAbility;
		[SerializeField] private ActiveEngageAbility eastAbility;

		public override ActiveEngageAbility GetOverrideAbility(Unit attacker, Point2 targetCell)
		{
			// Splits directions by comparing to.x with to.y and -to.x: (1, 1) goes north, (-1, -1)
			// south, (-1, 1) west and (1, -1) east, while a zero offset matches none and returns
			// null.
			var to = targetCell - attacker.position;
			var n = to.x <= to.y && -to.x < to.y;
			var e = to.x > to.y && !(-to.x > to.y);
			var s = to.x >= to.y && -to.x > to.y;
			var w = to.x < to.y && !(-to.x < to.y);
			if (n)
			{
				return northAbility;
			}
			else if (s)
			{
				return southAbility;
			}
			else if (w)
			{
				return westAbility;
			}
			else if (e)
			{
				return eastAbility;
			}
			else
			{
				return null;
			}
		}
	}
}
