/*
 * Turns an ability paired with a level-up count into the leveled ability.
 */
using System.Collections.Generic;

namespace TORVAVIA
{
	public static class AbilityExtension
	{
		public static Ability GetAbility(this KeyValuePair<Ability, int> pair)
		{
			return pair.Key.GetAbilityWithLevelUppedCount(pair.Value);
		}
	}
}
