/*
 * A ScriptableObject base for abilities whose levels form a chain: the initial-level asset lists
 * its higher levels in upperAbilities, and each level stores levelUppedCount and a link back
 * through initialLevelAbility. The static Load methods resolve an ability by name through
 * AbilityLoader and can then step up the chain. MaxLevel and GetAbilityWithLevelUppedCount work
 * through initialLevelAbility, so they need that link set on every level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
	public abstract class Ability : ScriptableObject
	{
		[SerializeField]
		string displayName;

		[SerializeField]
		string unlockName;

		public string description;

		public int levelUppedCount;

		[SerializeField]
		string unlockDescription;

		public int sortingOrder;

		public Ability initialLevelAbility;

		[SerializeField]
		Ability[] upperAbilities;

		[SerializeField]
		bool visibleInStatusView = true;

		public string DisplayName { get { return this.displayName; } }
		public string UnlockName { get { return this.unlockName; } }
		public string UnlockDescription { get { return this.unlockDescription; } }
		public bool VisibleInStatusView { get { return this.visibleInStatusView; } }

        public abstract Color LabelColor{get;}

		public static Ability Load(string name)
		{
			var loader = new AbilityLoader();
			return loader.Load(name);
		}

		/// <summary>
		/// A count of 0 returns the loaded asset itself, and a count of 2 returns
		/// upperAbilities[1]; a count past the array's end throws IndexOutOfRangeException.
		/// </summary>
		public static Ability Load(string name, int levelUppedCount)
		{
			var initialAbility = Load(name);
			if (levelUppedCount == 0)
			{
				return initialAbility;
			}
			var index = levelUppedCount - 1;
			return initialAbility.upperAbilities[index];
		}

		public int SortingOrder
		{
			get { return sortingOrder; }
		}

		/// <summary>
		/// On the initial level this counts itself plus its upper levels, so two upper abilities
		/// give 3; other levels ask their initial level.
		/// </summary>
		public int MaxLevel
		{
			get
			{
				if (levelUppedCount == 0)
				{
					if (upperAbilities == null)
					{
						return 1;
					}
					return upperAbilities.Length + 1;
				}
				return initialLevelAbility.MaxLevel;
			}
		}

		public Ability GetAbilityWithLevelUppedCount(int levelUppedCount)
		{
			if (levelUppedCount == 0)
			{
				return initialLevelAbility;
			}
			return initialLevelAbility.upperAbilities[levelUppedCount - 1];
		}

		private static readonly string[] directories = new[] { "Action", "Passive", "Wait", "Move", "Reaction" };

		/// <summary>
		/// Skips list entries that are not of type T and keeps, for each initial ability, the entry
		/// with the highest levelUppedCount. On a tie, the first entry seen stays.
		/// </summary>
		public static ICollection<T> Distinct<T>(IEnumerable<Ability> list) where T : Ability
		{
			var dict = new Dictionary<Ability, T>();
			foreach (var ability in list)
			{
				var t = ability as T;
				if (t == null)
				{
					continue;
				}
				if (dict.ContainsKey(t.initialLevelAbility) && dict[t.initialLevelAbility].levelUppedCount >= t.levelUppedCount)
				{
					continue;
				}
				dict[ability.initialLevelAbility] = t;
			}
			return dict.Values;
		}
	}
}
