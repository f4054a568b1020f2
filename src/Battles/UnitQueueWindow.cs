/*
 * Shows the turn order in a fixed row of queue items and animates units that change place.
 */
namespace TORVAVIA.Battles
{
    using System.Linq;
    using UnityEngine;

    public class UnitQueueWindow : MonoBehaviour
    {
        UnitQueueItem[] unitQueue;
        UnitQueueItem[] UnitQueue
        {
            // Children are taken in reverse order, inactive ones included, so slot 0 is the last
            // child.
            get { return this.unitQueue ?? (this.unitQueue = GetComponentsInChildren<UnitQueueItem>(true).Reverse().ToArray()); }
        }

        Vector3[] itemPositions;
        Vector3[] ItemPositions
        {
            get { return this.itemPositions ?? (this.itemPositions = this.UnitQueue.Select(a => a.transform.localPosition).ToArray()); }
        }

        /// <summary>
        /// Each entry fills the slot with the same index, so the array must be no longer than the
        /// slot count; null entries hide their slot, and an identical order returns at once.
        /// Example: going from A,B,C to B,C,A, the old front A is cleared first, so B slides from
        /// slot 1 to 0, C slides from 2 to 1, and A appears in slot 2 without sliding.
        /// </summary>
        public void SetUnitQueue(Unit[] units)
        {
            if (this.units != null)
            {
                var same = units.SequenceEqual(this.units);
                if (same)
                {
                    return;
                }
                this.units[0] = null;
            }

            int index = 0;
            foreach (var unit in units)
            {
                if (unit)
                {
                    UnitQueue[index].gameObject.SetActive(true);
                    UnitQueue[index].Set(unit);
                    if (this.units != null)
                    {
                        var i = System.Array.IndexOf(this.units, unit);
                        if (i >= 0)
                        {
                            if (i != index)
                            {
                                Tween.Move(UnitQueue[index].gameObject, 0.1f, true).From(this.ItemPositions[i]).To(this.ItemPositions[index]).Local();
                            }
                            // Matched entries are cleared so a unit listed twice is matched only
                            // once; the kept array is the caller's, and its entries get
                            // overwritten this way on the next differing call.
                            this.units[i] = null;
                        }
                    }
                }
                else
                {
                    UnitQueue[index].gameObject.SetActive(false);
                }
                index++;
            }
            this.units = units;
        }

        public int UnitQueueCount
        {
            get
            {
                return this.UnitQueue.Length;
            }
        }

        Unit[] units;

        public void SetCurrentUnit(Unit unit)
        {
            foreach (var q in UnitQueue)
            {
                q.SetFocus(q.Unit == unit);
            }
        }
    }
}
