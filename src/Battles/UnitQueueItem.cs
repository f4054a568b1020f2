/*
 * Shows one slot of the turn order bar: it displays a unit's icon, tints its background by party
 * and marks focus with a shadow.
 */
namespace TORVAVIA.Battles
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UnitQueueItem : MonoBehaviour
    {
        Image background;
        Image Background
        {
            get { return this.background ?? (this.background = GetComponent<Image>()); }
        }

        [SerializeField]
        Shadow shadow = null;

        [SerializeField]
        Image image = null;

        [SerializeField]
        Color partyOutline;

        [SerializeField]
        Color enemyOutline;

        public Unit Unit
        {
            get;
            private set;
        }

        Sprite currentSprite;

        public void Set(Unit unit)
        {
            this.Unit = unit;
            // Friend units get the party color; every other party value gets the enemy color.
            this.Background.color = unit.Party == PartyType.Friend ? this.partyOutline : this.enemyOutline;
            RefreshSprite();
            this.SetFocus(false);
        }

        /// <summary>
        /// Runs every frame so the icon follows the unit. The image is resized only when the sprite
        /// changes, and it is hidden when the unit is missing or destroyed or has no icon.
        /// </summary>
        void RefreshSprite()
        {
            if (this.Unit)
            {
                var sprite = Unit.Icon;
                if (this.currentSprite != sprite)
                {
                    image.sprite = sprite;
                    image.SetNativeSize();
                    this.currentSprite = sprite;
                }
            }
            else
            {
                this.currentSprite = null;
            }
            image.enabled = this.currentSprite != null;
        }

        void Update()
        {
            RefreshSprite();
        }

        public void SetFocus(bool focused)
        {
            this.shadow.enabled = focused;
        }
    }
}
