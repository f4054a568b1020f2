/*
 * Data asset for a job: description, display name, fixed status, growth values added to a shell's
 * own, an ability tree and abilities unlocked at the start. Load goes through JobLoader, which
 * resolves the path Generated/Job/<name>.
 */
using UnityEngine;

namespace TORVAVIA {
	public class Job : Entity {
		[SerializeField]
		string description;
		[SerializeField]
		UnitStatusSource status;
		UnitStatus cache;
		public GrowableStatus growableStatus;
		[SerializeField]
		AbilityTreeSheet abilityTreeSheet;
		[SerializeField]
		Ability[] initialUnlockedAbilities;
		[SerializeField]
		string displayName;

		public string Description {
			get {
				return this.description;
			}
		}
		public UnitStatus Status {
			get {
				// Converted from the serialized source on first read and then kept in an
				// unserialized field, so later edits to the source are not reflected.
				return cache ?? (cache = status.Convert());
			}
		}
		public AbilityTreeSheet AbilityTreeSheet {
			get {
				return this.abilityTreeSheet;
			}
		}
		public Ability[] InitialUnlockedAbilities {
			get {
				return this.initialUnlockedAbilities;
			}
		}
		public string DisplayName {
			get {
				return this.displayName;
			}
		}

		public static Job Load(string name) {
			var loader = new JobLoader();
			return loader.Load(name);
		}
	}

	public class JobLoader : WeakCachedResourceLoader<Job> {
		public JobLoader() : base() { }

		protected override string GetPath(string name) {
			return "Generated/Job/"+name;
		}
	}
}
