using System.Collections.Generic;

namespace TORVAVIA
{
	public static class AbilityExtension
	{
		public static Ability GetAbility(this KeyValuePair<Ability, int> levelUppedCount)
		{
			// Value is the level-up count to apply to the Key ability.
			return levelUppedCount.Key.GetAbilityWithLevelUppedCount(levelUppedCount.Value);
		}
	}
}
