/*
 * Builds and drives a scrollable ability tree screen for one ghost. Show spawns one node object
 * per node of the job's sheet, draws an edge from each node to the node of every ability it
 * requires, and Refresh applies the unlock states the ghost computes. Clicking an unlockable node
 * asks for confirmation, then spends ability points of the current job and unlocks the ability. A
 * modal blocks the screen for half a second while an effect plays. The content width is taken from
 * the rightmost node position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace TORVAVIA.SelectStages
{
	public class AbilityTreeSheet : MonoBehaviour
	{
		[SerializeField]
		private GameObject nodePrefab = default;
		[SerializeField]
		private GameObject edgePrefab = default;
		[SerializeField]
		private ScrollRect scrollRect = default;

		private Ghost ghost = default;
		private List<AbilityTreeNode> nodes = default;
		[SerializeField]
		private AudioClip unlockAbilitySound = default;
		[SerializeField]
		private AbilityWindow abilityWindow = default;
		[SerializeField]
		private Text caption = default;
		[SerializeField]
		private Text unlockAbilityLabel = default;
		[SerializeField]
		private UnityEngine.UI.Image dialogImage = default;
		[SerializeField]
		private GameObject unlockEffectPrefab = default;
		[SerializeField]
		private GameObject modal = default;
		[SerializeField]
		private UnityEngine.UI.Image characterImage = default;

		private void Start()
		{
			// Empties the ability window so it shows nothing until a node's second callback fills
			// it.
			this.abilityWindow.Set(null, null, null);
		}

		public void Show(Ghost ghost)
		{
			this.ghost = ghost;
			this.gameObject.SetActive(true);
			this.caption.text = Localization.Get(ghost.Name);
			// The character image stays hidden until the dialog image has loaded, and it then
			// takes the sprite's native size.
			this.characterImage.enabled = false;
			ghost.Shell.LoadMainDialogImage(x =>
			{
				this.characterImage.enabled = true;
				this.characterImage.sprite = x.Image;
				this.characterImage.SetNativeSize();
			});
			var sheet = ghost.Job.AbilityTreeSheet;
			// Width is the rightmost node x plus 32 sheet units, scaled by GetNodePosition; for
			// example, a rightmost x of 100 gives (100 + 32) * 4 = 528.
			var maxX = GetNodePosition(new Vector3(sheet.Nodes.Max(a => a.Position.x) + 32, 0, 0)).x;
			this.scrollRect.content.sizeDelta = new Vector2(maxX, this.scrollRect.content.sizeDelta.y);
			// nodes is rebuilt here, and both the edge lookup and Refresh rely on it holding one
			// entry per sheet node.
			this.nodes = new List<AbilityTreeNode>();
			foreach (var node in sheet.Nodes)
			{
				var obj = Instantiate(this.nodePrefab, this.scrollRect.content, false);
				var treeNode = obj.GetComponent<AbilityTreeNode>();
				treeNode.Show(node, OnClickedNode, a => this.abilityWindow.Set(a.Node.Ability, null, a.Node.GetDescription(ghost)));
				this.nodes.Add(treeNode);
			}
			foreach (var node in this.nodes)
			{
				// Each required ability is matched to the first spawned node that carries that
				// ability.
				var parents = node.Node.RequiredAbilities.Select(ability => this.nodes.Find(n => n.Node.Ability == ability));
				foreach (var parent in parents)
				{
					// The edge is centred halfway between the two nodes, stretched to their
					// distance and rotated toward the parent; for example, a parent 100 to the
					// right at the same height gives angle 0 and width 100.
					var p = Vector3.Lerp(parent.transform.localPosition, node.transform.localPosition, 0.5f);
					var d = parent.transform.localPosition - node.transform.localPosition;
					var angle = Mathf.Atan2(d.y, d.x);
					var obj = Instantiate(this.edgePrefab, this.scrollRect.content, false);
					var edgeTransform = obj.transform as RectTransform;
					edgeTransform.sizeDelta = new Vector2(d.magnitude, 16);
					edgeTransform.localRotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg * angle);
					edgeTransform.localPosition = p;
					// Sibling index 0 draws the edge behind every node in the content.
					edgeTransform.SetSiblingIndex(0);
				}
			}
			// A normalized position of zero scrolls to the bottom-left corner.
			this.scrollRect.normalizedPosition = Vector2.zero;
			this.Refresh();
		}

		private void OnClickedNode(AbilityTreeNode node)
		{
			// Unlocked nodes that could be locked only show a notice, and the method returns
			// before the other checks.
			if (node.State == global::TORVAVIA.AbilityTreeSheet.NodeState.UnlockedAndLockable)
			{
				UIResource.Instance.CreateNotice(Localization.Get("Script.CantLockAbilityInDemo"));
				return;
			}
			if (node.State == global::TORVAVIA.AbilityTreeSheet.NodeState.UnlockedAndNotLockable)
			{
				UIResource.Instance.CreateNotice(Localization.Get("SelectStage.Menu.UnlockAbility.Can'tLock"));
			}
			else if (node.State == global::TORVAVIA.AbilityTreeSheet.NodeState.Unlockable)
			{
				// The cost depends on the ghost's ability level-up counts and is computed twice:
				// once here to check affordability and again in the confirm callback when the
				// points are deducted.
				if (this.ghost.UnlockAbilityPoints[ghost.Job] >= node.Node.GetCost(ghost.AbilityLevelUppedCounts))
					UIResource.Instance.CreateConfirmDialog(Localization.Get("SelectStage.Menu.UnlockAbility.UnlockConfirm", "{name}", Localization.Get(node.Node.Ability.UnlockName), "{description}", node.Node.Ability.UnlockDescription), Localization.Get("SelectStage.Menu.UnlockAbility.UnlockConfirmYes"), Localization.Get("SelectStage.Menu.UnlockAbility.UnlockConfirmNo"), () =>
					{
						this.ghost.UnlockAbilityPoints[ghost.Job] -= node.Node.GetCost(ghost.AbilityLevelUppedCounts);
						this.ghost.Unlock(node.Node.Ability);
						this.Refresh();
						// The modal stays up during the effect until the delayed task hides it 0.5
						// seconds later; the lock tips dialog appears only while
						// SystemData.ExplainedAbilityTree is still false.
						this.modal.SetActive(true);
						SoundManager.Instance.Play(this.unlockAbilitySound);
						var effect = Instantiate(this.unlockEffectPrefab, node.transform);
						TaskManager.Instance.DelayOrder(() =>
						{
							this.modal.SetActive(false);
							if (!SystemData.ExplainedAbilityTree)
							{
								SystemData.ExplainedAbilityTree = true;
								UIResource.Instance.CreateOkDialog(Localization.Get("SelectStage.Menu.UnlockAbility.LockTips"), Localization.Get("SelectStage.Menu.UnlockAbility.LockTipsOk"), null);
							}
						}, 0.5f);
					}, null, true);
				else
					UIResource.Instance.CreateNotice(Localization.Get("SelectStage.Menu.UnlockAbility.LackWarning"));
			}
		}

		public void OnCanceled()
		{
			// Cancelling destroys the sheet object rather than hiding it.
			Destroy(this.gameObject);
		}

		private void Refresh()
		{
			// Each spawned node looks up its own node as a key in states, so the computed
			// dictionary needs an entry for every sheet node.
			this.ghost.ComputeUnlockableAbilities(out Dictionary<global::TORVAVIA.AbilityTreeSheet.Node, global::TORVAVIA.AbilityTreeSheet.NodeState> states);
			foreach (var node in this.nodes)
			{
				node.Set(states[node.Node]);
			}
			this.unlockAbilityLabel.text = "AP " + ghost.UnlockAbilityPoints[ghost.Job];
		}

		public static Vector3 GetNodePosition(Vector2 tGraphNodePosition)
		{
			// Scales x by 4 and y by 2 and flips y for UI space; for example, (10, 5) becomes (40,
			// -10, 0).
			return new Vector3(tGraphNodePosition.x * 4, -tGraphNodePosition.y * 2, 0);
		}

		public static int UnlockCost(int unlockedAbilityCount)
		{
			// Five or more unlocked abilities give 0, fewer give -1; for example, 4 gives -1 and 5
			// gives 0.
			if (unlockedAbilityCount >= 5) return 0;
			return -1;
		}
	}
}
