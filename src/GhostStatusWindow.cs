/*
 * Status screen for one ghost, optionally in the context of a battle unit. Create instantiates the
 * prefab, then Set fills every label, rebuilds the ability and equipment lists and stores a
 * callback. Each stat is compared with a baseline and coloured green when higher or in the
 * invalid-ability colour when lower. The back button destroys the window and then runs the
 * callback.
 */
using System;
using Action = System.Action;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORVAVIA.Battles;
using TORVAVIA.SelectStages;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	public class GhostStatusWindow : MonoBehaviour
	{
		[SerializeField]
		private Text nameLabel;

		[SerializeField]
		private Text levelLabel;

		[SerializeField]
		private Text jobLabel;

		[SerializeField]
		private Text familyLabel;

		[SerializeField]
		private Text elementLabel;

		[SerializeField]
		private Text hpLabels;

		[SerializeField]
		private Text mpLabels;

		[SerializeField]
		private Text mpGainLabels;

		[SerializeField]
		private Text attackLabels;

		[SerializeField]
		private Text shootAttackLabel;

		[SerializeField]
		private Text magicLabels;

		[SerializeField]
		private Text defenseLabels;

		[SerializeField]
		private Text magicDefenseLabel;

		[SerializeField]
		private Text accuracyLabels;

		[SerializeField]
		private Text avoidLabels;

		[SerializeField]
		private Text magicAvoidLabels;

		[SerializeField]
		private Text criticalLabels;

		[SerializeField]
		private Text agilityLabels;

		[SerializeField]
		private Text moveLabels;

		[SerializeField]
		private Text resistLabels;

		[SerializeField]
		private ScrollRect abilityListWindow;

		[SerializeField]
		private GameObject abilityItemPrefab;

		[SerializeField]
		private AbilityWindow abilityWindow;

		[SerializeField]
		private SpriteLoader face;

		[SerializeField]
		private Transform equipWindow;

		[SerializeField]
		private GameObject articleItemPrefab;

		private Action onFinished;

		/// <summary>
		/// Weak reference to the loaded prefab, so the prefab can still be released while no window
		/// holds it.
		/// </summary>
		private static WeakReference prefabCache;

		public static GhostStatusWindow Create()
		{
			GameObject prefab = null;
			if (prefabCache != null)
			{
				prefab = (prefabCache.Target as GameObject);
			}
			// Reloads the prefab when there is no cache yet, or when the cached target has been
			// collected or destroyed.
			if (!prefab)
			{
				prefab = Resources.Load<GameObject>("View/GhostStatusWindow");
				prefabCache = new WeakReference(prefab);
			}
			return UnityEngine.Object.Instantiate(prefab).GetComponent<GhostStatusWindow>();
		}

		public void OnClickedBackButton()
		{
			// Destroy is deferred until the end of the frame, so the callback below still runs on
			// this live component.
			UnityEngine.Object.Destroy(base.gameObject);
			if (this.onFinished != null)
			{
				this.onFinished();
			}
		}

		public void Set(Ghost ghost, Unit unit = null, Action onFinished = null)
		{
			UnitStatus unitStatus;
			UnitStatus shootStatus;
			UnitStatus originalStatus;
			UnitStatus originalShootStatus;
			int damageCount;
			int lpDamageCount;
			// With a unit, current stats come from ComputeStatus and the baseline is the ghost's
			// status for the unit's party and rank. Without one, all four statuses are computed
			// the same way, so no label gets coloured.
			if (unit)
			{
				unitStatus = unit.ComputeStatus();
				shootStatus = unit.ComputeStatus();
				originalStatus = unit.Ghost.ComputeUnitStatus(unit.Party, unit.Rank);
				originalShootStatus = unit.Ghost.ComputeUnitStatus(unit.Party, unit.Rank);
				damageCount = unit.DamageCount;
				lpDamageCount = unit.LPDamageCount;
			}
			else
			{
				unitStatus = ghost.ComputeUnitStatus(PartyType.Friend, 0);
				shootStatus = ghost.ComputeUnitStatus(PartyType.Friend, 0);
				originalStatus = ghost.ComputeUnitStatus(PartyType.Friend, 0);
				originalShootStatus = ghost.ComputeUnitStatus(PartyType.Friend, 0);
				damageCount = 0;
				lpDamageCount = 0;
			}
			// The same melee factor set is added to the current and the baseline status, which
			// keeps the attack comparison even. The bow factor below does the same for the shoot
			// line.
			AttackStatus attackStatus = new AttackStatus();
			attackStatus.Factors |= (FactorTypes.素手 | FactorTypes.剣 | FactorTypes.槍 | FactorTypes.杖);
			unitStatus.Add(attackStatus);
			originalStatus.Add(attackStatus);
			AttackStatus shootAttackStatus = new AttackStatus();
			shootAttackStatus.Factors |= FactorTypes.弓;
			shootStatus.Add(shootAttackStatus);
			originalShootStatus.Add(shootAttackStatus);
			this.onFinished = onFinished;
			this.nameLabel.text = Localization.Get(ghost.Name);
			this.levelLabel.text = Localization.Get("UnitStatusWindow.Level", new string[]
			{
				"{level}",
				ghost.Level.ToString()
			});
			this.jobLabel.text = ((!ghost.Job) ? string.Empty : Localization.Get(ghost.Job.DisplayName));
			StringBuilder stringBuilder = new StringBuilder();
			// Appends the names of all set family flags with no separator. The None value never
			// matches, because masking with it yields None.
			foreach (FamilyTypes familyTypes in Enum.GetValues(typeof(FamilyTypes)))
			{
				if ((unitStatus.Families & familyTypes) != FamilyTypes.None)
				{
					stringBuilder.Append(familyTypes.ToString());
				}
			}
			this.familyLabel.text = stringBuilder.ToString();
			List<string> list = new List<string>();
			// Picks one resistance wording per element. A multiplier of 0 means Immune, and this
			// wins even over the absorb flag. Then come Absorb, at most 0.4 for NotEffective,
			// below 1 for NotVeryEffective, at least 1.9 for VeryEffective and above 1 for
			// Effective. Exactly 1 adds nothing, 0.5 gives NotVeryEffective and 1.5 gives
			// Effective.
			foreach (ElementTypes key in Enum.GetValues(typeof(ElementTypes)))
			{
				float multiplier = unitStatus.DefenseElements[key];
				if (multiplier == 0f)
				{
					list.Add(Localization.Get("UnitStatusWindow.Element.Immune", new string[]
					{
						"{0}",
						Localization.Get("Element." + key.ToString())
					}));
				}
				else if ((unitStatus.AbsorbElements & key) != ElementTypes.None)
				{
					list.Add(Localization.Get("UnitStatusWindow.Element.Absorb", new string[]
					{
						"{0}",
						Localization.Get("Element." + key.ToString())
					}));
				}
				else if (multiplier <= 0.4f)
				{
					list.Add(Localization.Get("UnitStatusWindow.Element.NotEffective", new string[]
					{
						"{0}",
						Localization.Get("Element." + key.ToString())
					}));
				}
				else if (multiplier < 1f)
				{
					list.Add(Localization.Get("UnitStatusWindow.Element.NotVeryEffective", new string[]
					{
						"{0}",
						Localization.Get("Element." + key.ToString())
					}));
				}
				else if (multiplier >= 1.9f)
				{
					list.Add(Localization.Get("UnitStatusWindow.Element.VeryEffective", new string[]
					{
						"{0}",
						Localization.Get("Element." + key.ToString())
					}));
				}
				else if (multiplier > 1f)
				{
					list.Add(Localization.Get("UnitStatusWindow.Element.Effective", new string[]
					{
						"{0}",
						Localization.Get("Element." + key.ToString())
					}));
				}
			}
			foreach (ElementTypes key in Enum.GetValues(typeof(ElementTypes)))
			{
				float attackElementsBoost = unitStatus.GetAttackElementsBoost(key);
				// The boost becomes a signed percent change. A boost of 1.25 gives 25 and a
				// BoostAttack line, and 0.8 gives -20 and a ReduceAttack line. A zero change adds
				// nothing.
				int percent = Mathf.RoundToInt(attackElementsBoost * 100f) - 100;
				if (percent > 0)
				{
					list.Add(Localization.Get("UnitStatusWindow.Element.BoostAttack", new string[]
					{
						"{name}",
						Localization.Get("Element." + key.ToString()),
						"{percent}",
						percent.ToString()
					}));
				}
				if (percent < 0)
				{
					list.Add(Localization.Get("UnitStatusWindow.Element.ReduceAttack", new string[]
					{
						"{name}",
						Localization.Get("Element." + key.ToString()),
						"{percent}",
						percent.ToString()
					}));
				}
			}
			if (list.Count == 0)
			{
				this.elementLabel.text = Localization.Get("UnitStatusWindow.Element.Empty");
			}
			else
			{
				this.elementLabel.text = string.Join(Environment.NewLine, list.ToArray());
			}
			// For an enemy unit, HP shows as "????" while its remaining HP (max minus damage
			// taken) is at least 1000 and it has taken no LP damage. The colour still compares the
			// max HP values.
			if (unit && unit.Party == PartyType.Enemy && unitStatus.FinalStatus[StatusType.HP] - damageCount >= 1000 && lpDamageCount == 0)
			{
				GhostStatusWindow.SetStatusLabel(this.hpLabels, unitStatus.FinalStatus[StatusType.HP], originalStatus.FinalStatus[StatusType.HP], "????");
			}
			else
			{
				GhostStatusWindow.SetStatusLabel(this.hpLabels, StatusType.HP, unitStatus, originalStatus);
			}
			GhostStatusWindow.SetStatusLabel(this.mpLabels, StatusType.MP, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.mpGainLabels, StatusType.MP回復, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.attackLabels, StatusType.攻撃, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.shootAttackLabel, StatusType.攻撃, shootStatus, originalShootStatus);
			GhostStatusWindow.SetStatusLabel(this.magicLabels, StatusType.魔攻, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.defenseLabels, StatusType.防御, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.magicDefenseLabel, StatusType.魔防, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.accuracyLabels, StatusType.命中, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.avoidLabels, StatusType.回避, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.magicAvoidLabels, StatusType.魔回避, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.criticalLabels, StatusType.必殺, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.agilityLabels, StatusType.敏捷, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.moveLabels, StatusType.移動, unitStatus, originalStatus);
			GhostStatusWindow.SetStatusLabel(this.resistLabels, StatusType.抵抗, unitStatus, originalStatus);
			// Clears previous ability items. Destroy is deferred, so the loop can still walk the
			// children it is removing.
			foreach (Transform transform in this.abilityListWindow.content)
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
			this.abilityWindow.Set(null, unit, null);
			// Lists abilities in SortingOrder. Hidden ones are skipped, and clicking an item shows
			// that ability's detail for the same unit.
			foreach (Ability ability in from a in unitStatus.Abilities
			orderby a.SortingOrder
			select a)
			{
				if (ability.VisibleInStatusView)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.abilityItemPrefab, this.abilityListWindow.content, false);
					GhostStatusAbilityItem item = gameObject.GetComponent<GhostStatusAbilityItem>();
					item.Set(ability, delegate(Ability a)
					{
						this.abilityWindow.Set(a, unit, null);
					});
				}
			}
			// The face loader is called with null first, and again with the path only when the
			// shell has one.
			this.face.LoadAsync(null);
			if (!string.IsNullOrEmpty(ghost.Shell.FacePath))
			{
				this.face.LoadAsync(ghost.Shell.FacePath);
			}
			foreach (Transform transform in this.equipWindow)
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
			// One slot per equipment slot, so EquipArticles needs at least EquipmentSlotCount
			// entries.
			for (int i = 0; i < ghost.Shell.EquipmentSlotCount; i++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.articleItemPrefab, this.equipWindow, false);
				TORVAVIA.SelectStages.Slot slot = gameObject.GetComponent<TORVAVIA.SelectStages.Slot>();
				slot.Set(ghost.EquipArticles[i], null);
			}
		}

		private static void SetStatusLabel(Text label, StatusType type, UnitStatus status, UnitStatus originalStatus)
		{
			GhostStatusWindow.SetStatusLabel(label, status.FinalStatus[type], originalStatus.FinalStatus[type], status.FinalStatus[type].ToString());
		}

		/// <summary>
		/// Builds rich-text colour tags: forest-green hex when the value is above the baseline, the
		/// InvalidAbility theme colour as RGBA hex when below, and plain text when equal.
		/// </summary>
		private static void SetStatusLabel(Text label, int currentValue, int originalValue, string displayValue)
		{
			label.text = string.Empty;
			if (currentValue > originalValue)
			{
				label.text += "<color=#228b22>";
				label.text += displayValue;
				label.text += "</color>";
			}
			else if (currentValue < originalValue)
			{
				label.text += "<color=#";
				label.text += ColorUtility.ToHtmlStringRGBA(ColorTheme.InvalidAbility);
				label.text += ">";
				label.text += displayValue;
				label.text += "</color>";
			}
			else
			{
				label.text += displayValue;
			}
		}
	}
}
