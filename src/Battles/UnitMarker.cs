/*
 * A marker that jumps to a unit's foot position when shown and is deactivated when hidden.
 */
namespace TORVAVIA.Battles
{
    using UnityEngine;

    public class UnitMarker : MonoBehaviour
    {
        public void Show(Unit unit)
        {
            transform.position = unit.FootPosition;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
