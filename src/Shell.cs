/*
 * Data asset describing a unit type: looks, equipment slots, growth, fixed status, enemy rewards,
 * AI ability limits and settings, jobs and dialogue speakers. Instances come from ShellLoader by
 * the ShellType's name under Generated/Shell, and ShellTypeExpand lets a ShellType load its own
 * asset. ComputeStatus combines the shell's growth with an optional job and the fixed status. The
 * reward methods roll equipment and drops when an enemy of this type is beaten, and
 * InstantiateUnit builds the unit object from a prefab or from animation data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TORVAVIA.Battles;

namespace TORVAVIA {
	public class Shell : Entity {
		[SerializeField]
		ShellType shellType;
		[SerializeField]
		string displayName;
		[SerializeField]
		string faceName;
		[SerializeField, Range(1, 4)]
		int equipmentSlotCount;
		[SerializeField]
		FrameAnimationData animationData;
		[SerializeField]
		GameObject unitPrefab;
		[SerializeField]
		GrowableStatus growableStatus;
		[SerializeField]
		GrowType growType;
		[SerializeField]
		UnitStatusSource constStatus;
		UnitStatus constStatusCache;
		[SerializeField]
		EquipableArticle[] initialEquipments;
		[SerializeField,Range(1,500)]
		int experienceAtEnemy;
		[SerializeField]
		int moneyAtEnemy;
		[SerializeField]
		ArticleFloatPair[] dropsAtEnemy;
		[SerializeField]
		ArticleFloatPair[] equipmentsAtEnemy;
		[SerializeField]
		AbilityIntPair[] abilityUsableCountsByAI;
		Dictionary<IActionAbility, int> abilityUsableCountByAIMap;
		[SerializeField]
		Job defaultJob;
		[SerializeField]
		Job[] changeableJobs;
		[SerializeField]
		EquipmentArticleType[] equipableTypes;
		[SerializeField]
		AITargetFoeType aiTargetFoeType;
		[SerializeField]
		AIAbilitySetting[] aiAbilitySettings;
		[SerializeField]
		TalkerType[] talkers;
		[SerializeField]
		SexType sexType;

		public ShellType ShellType {
			get {
				return shellType;
			}
		}
		public string DisplayName {
			get {
				return this.displayName;
			}
		}
		public string FaceName {
			get {
				return this.faceName;
			}
		}
		public int EquipmentSlotCount {
			get {
				return this.equipmentSlotCount;
			}
		}
		public FrameAnimationData AnimationData {
			get {
				return this.animationData;
			}
		}
		UnitStatus ConstStatus {
			get {
				// Built from constStatus on first use and reused afterwards; the cache is not
				// serialized.
				if(constStatusCache == null) {
					constStatusCache = constStatus.Convert();
				}
				return constStatusCache;
			}
		}
		public EquipableArticle[] InitialEquipments {
			get {
				return initialEquipments;
			}
		}
		public int ExperienceAtEnemy {
			get {
				return experienceAtEnemy;
			}
		}
		public int MoneyAtEnemy {
			get {
				return moneyAtEnemy;
			}
		}
		public Dictionary<IActionAbility, int> AbilityUsableCountByAIMap {
			get {
				// Built once on first read. It stays null when no counts are configured, so
				// callers must handle null. A duplicate ability makes Dictionary.Add throw, and
				// each ability must implement IActionAbility for the cast to succeed.
				if(abilityUsableCountByAIMap == null && abilityUsableCountsByAI != null && abilityUsableCountsByAI.Length > 0) {
					abilityUsableCountByAIMap = new Dictionary<IActionAbility, int>();
					foreach(var ability in abilityUsableCountsByAI) {
						abilityUsableCountByAIMap.Add((IActionAbility)ability.Key, ability.Value);
					}
				}
				return abilityUsableCountByAIMap;
			}
		}
		public Job DefaultJob {
			get {
				return this.defaultJob;
			}
		}
		public Job[] ChangeableJobs {
			get {
				return this.changeableJobs;
			}
		}
		public EquipmentArticleType[] EquipableTypes {
			get {
				return this.equipableTypes;
			}
		}

		public AITargetFoeType AITargetFoeType {
			get {
				return aiTargetFoeType;
			}
		}
		public AIAbilitySetting[] AIAbilitySettings {
			get {
				return this.aiAbilitySettings;
			}
		}
		public SexType SexType {
			get {
				return this.sexType;
			}
		}

		public static Shell Load(ShellType type) {
			var loader = new ShellLoader();
			return loader.Load(type.ToString());
		}
		/// <summary>
		/// Starts loading and returns the loader without waiting for the result.
		/// </summary>
		public static ShellLoader LoadAsync(ShellType type) {
			var loader = new ShellLoader();
			loader.LoadAsync(type.ToString());
			return loader;
		}

		/// <summary>
		/// 敵クリア時の装備品選択
		/// </summary>
		public List<EquipableArticle> ChoiceEquipmentsAtEnemy() {
			var equipments = new List<EquipableArticle>();
			var randomizer = new WeightedRandom<Article>();
			if(equipmentsAtEnemy != null) {
				foreach(var a in equipmentsAtEnemy) {
					// A weight of exactly 1 marks a guaranteed item that is added outside the
					// random pool. Every key must be an EquipableArticle for the casts to succeed.
					if(a.Value == 1f) {
						equipments.Add((EquipableArticle)a.Key);
					} else {
						randomizer.Add(a.Value, a.Key);
					}
				}
			}
			if(randomizer.Values != null && randomizer.Values.Count > 0) {
				// Remaining slots are filled by weighted draws, each drawn entry removed from the
				// pool. With 3 slots, 1 guaranteed item and a pool of 4, two pool items are added.
				// If guaranteed items already fill the slots, count is zero or negative and
				// nothing is drawn.
				var count = equipmentSlotCount - equipments.Count;
				for(var i = 0; i < count; i++) {
					if(randomizer.Values.Count == 0) {
						break;
					}
					var index = randomizer.SelectIndex();
					equipments.Add((EquipableArticle)randomizer.Values[index]);
					randomizer.Remove(index);
				}
			}

			return equipments;
		}

		/// <summary>
		/// 敵クリア時のドロップ品
		/// </summary>
		public List<Article> ChoiceDropsAtEnemy() {
			var drops = new List<Article>();
			if(dropsAtEnemy != null) {
				foreach(var a in dropsAtEnemy) {
					// Each drop is rolled independently. Random.Range with floats can return 1, so
					// a chance of 1 always drops and a chance of 0.3 drops about 30% of the time.
					if(a.Value >= UnityEngine.Random.Range(0f, 1f)) {
						drops.Add(a.Key);
					}
				}
			}
			return drops;
		}

		/// <summary>
		/// コントローラをインスタンス化する
		/// </summary>
		public Unit InstantiateUnit(Transform parent) {
			// A dedicated prefab takes priority. Otherwise the animation data's prefab is used
			// and, if it is a SpriteUnit, it is given this shell's frames. Passing false keeps the
			// prefab's local transform relative to parent.
			if(unitPrefab) {
				var t = Instantiate(unitPrefab, parent, false);
				return t.GetComponent<Unit>();
			} else {
				var t = Instantiate(AnimationData.Prefab, parent, false);
				var unit = t.GetComponent<Unit>();
				var spriteUnit = unit as SpriteUnit;
				if(spriteUnit != null) {
					spriteUnit.SetAnimationData(AnimationData);
				}
				return unit;
			}
		}

		/// <summary>
		/// 主キャラの立ち絵を読み込む
		/// </summary>
		public void LoadMainDialogImage(System.Action<Talker> callback) {
			var loader = new TalkerLoader();
			// Only the first talker is used, so talkers must hold at least one entry.
			loader.LoadAsync(talkers[0].ToString(), callback);
		}

		/// <summary>
		/// 成長値から現在のステータスを算出
		/// </summary>
		public UnitStatus ComputeStatus(int level, int rank, Job job) {
			UnitStatus ret;
			if(job) {
				// Copying the struct into a local means Add changes only the copy, leaving this
				// asset's growth values untouched across calls.
				var growableStatus = this.growableStatus;
				growableStatus.Add(job.growableStatus);
				ret = growableStatus.ComputeStatus(growType, level, equipmentSlotCount, rank);
				// Job growth is summed before scaling. The job's fixed status and then the shell's
				// constant status are merged afterwards.
				ret.Merge(job.Status);
			} else {
				ret = growableStatus.ComputeStatus(growType, level, equipmentSlotCount, rank);
			}
			ret.Merge(ConstStatus);
			return ret;
		}

		public string FacePath {
			get {
				// Returns null rather than a bare Face/ path when no face name is set.
				if(string.IsNullOrEmpty(this.FaceName)) {
					return null;
				}
				return "Face/" + this.FaceName;
			}
		}

		public bool HasTalker(TalkerType talker) {
			return Array.IndexOf(talkers, talker) >= 0;
		}

		[Serializable]
		struct ArticleFloatPair {
			[SerializeField]
			Article key;
			/// <summary>
			/// The range limits inspector input only.
			/// </summary>
			[SerializeField, Range(0.01f, 1f)]
			float value;
			public Article Key {
				get {
					return key;
				}
			}
			public float Value {
				get {
					return value;
				}
			}
		}

		[Serializable]
		struct AbilityIntPair {
			[SerializeField]
			Ability key;
			[SerializeField]
			int value;
			public Ability Key {
				get {
					return key;
				}
			}
			public int Value {
				get {
					return value;
				}
			}
		}

		[Serializable]
		public struct AIAbilitySetting {
			[SerializeField]
			Ability ability;
			[SerializeField]
			float minNormalizedHP;
			[SerializeField]
			float maxNormalizedHP;

			public Ability Ability {
				get {
					return this.ability;
				}
			}

			/// <summary>
			/// Both bounds are inclusive: with min 0 and max 0.5, HP 0.5 passes and 0.51 fails.
			/// </summary>
			public bool Judge(float normalizedHP) {
				if(normalizedHP > this.maxNormalizedHP) {
					return false;
				}
				if(normalizedHP < this.minNormalizedHP) {
					return false;
				}
				return true;
			}
		}
	}

	public class ShellLoader : CachedResourceLoader<Shell> {
		public ShellLoader() : base() { }

		protected override string GetPath(string name) {
			return "Generated/Shell/" + name;
		}
	}

	public static class ShellTypeExpand {
		/// <summary>
		/// Lets callers write type.Load() instead of Shell.Load(type).
		/// </summary>
		public static Shell Load(this ShellType type) {
			return Shell.Load(type);
		}
	}
}
