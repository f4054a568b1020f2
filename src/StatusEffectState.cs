/*
 * A DurableState carrying a serialized UnitStatusSource. It is converted to UnitStatus on first
 * access and then cached in _status.
 */
using UnityEngine;

namespace TORVAVIA
{
    public class StatusEffectState : DurableState
    {
        [Header("StatusEffect")] [SerializeField]
        UnitStatusSource status;

        private UnitStatus _status;

        public UnitStatus Status
        {
            get { return _status ?? (_status = status.Convert()); }
        }
    }
}
