/*
 * Button for one node of an ability tree. Show places it at the sheet position of the node, labels
 * it with the ability's localized name and colour, and stores click and hover callbacks that are
 * each called with this node. Set then records the node's state and maps it to a sprite and to
 * whether the button can be pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TORVAVIA.SelectStages
{
	[RequireComponent(typeof(Button), typeof(LongPress))]
	public class AbilityTreeNode : MonoBehaviour, IPointerEnterHandler
	{
		Button button;

		Button Button
		{
			get { return button ?? (button = GetComponent<Button>()); }
		}

		LongPress longPress;

		LongPress LongPress
		{
			get { return longPress ?? (longPress = GetComponent<LongPress>()); }
		}

		[SerializeField] Text label;
		[SerializeField] Sprite unlockedSprite;
		[SerializeField] Sprite lockedSprite;

		public global::TORVAVIA.AbilityTreeSheet.Node Node { get; private set; }
		public global::TORVAVIA.AbilityTreeSheet.NodeState State { get; private set; }
		Action<AbilityTreeNode> onClickedCallback;
		Action<AbilityTreeNode> onPointerEnteredCallback;

		public void Show(global::TORVAVIA.AbilityTreeSheet.Node node, Action<AbilityTreeNode> onClickedCallback, Action<AbilityTreeNode> onPointerEnteredCallback)
		{
			Node = node;
			transform.localPosition = AbilityTreeSheet.GetNodePosition(node.Position);
			label.text = Localization.Get(node.Ability.DisplayName);
			label.color = node.Ability.LabelColor;
			this.onClickedCallback = onClickedCallback;
			// Removing old listeners first keeps a reused node from calling OnClicked more than
			// once per click after repeated Show calls.
			Button.onClick.RemoveAllListeners();
			Button.onClick.AddListener(OnClicked);
			this.onPointerEnteredCallback = onPointerEnteredCallback;
		}

		void OnClicked()
		{
			onClickedCallback(this);
		}

		/// <summary>
		/// Only NotUnlockable disables the button. Unlockable keeps the locked sprite but stays
		/// clickable, and both unlocked states use the unlocked sprite. Any other value fails the
		/// assertion.
		/// </summary>
		public void Set(global::TORVAVIA.AbilityTreeSheet.NodeState state)
		{
			State = state;
			if (state == global::TORVAVIA.AbilityTreeSheet.NodeState.NotUnlockable)
			{
				Button.image.sprite = lockedSprite;
				Button.interactable = false;
			}
			else if (state == global::TORVAVIA.AbilityTreeSheet.NodeState.Unlockable)
			{
				Button.image.sprite = lockedSprite;
				Button.interactable = true;
			}
			else if (state == global::TORVAVIA.AbilityTreeSheet.NodeState.UnlockedAndLockable)
			{
				Button.image.sprite = unlockedSprite;
				Button.interactable = true;
			}
			else if (state == global::TORVAVIA.AbilityTreeSheet.NodeState.UnlockedAndNotLockable)
			{
				Button.image.sprite = unlockedSprite;
				Button.interactable = true;
			}
			else
			{
				UnityEngine.Assertions.Assert.IsTrue(false);
			}
		}

		public void OnPointerEnter(PointerEventData ped)
		{
			// The callback is called without a null check, so Show must have run before the
			// pointer can enter.
			onPointerEnteredCallback(this);
		}
	}
}
