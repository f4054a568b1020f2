/*
 * A FadeBase whose AfterAwake step does nothing.
 */
using UnityEngine;

namespace TORVAVIA
{
    public class LocalFade : FadeBase
    {
        protected override void AfterAwake()
        { } //nop
    }
}
