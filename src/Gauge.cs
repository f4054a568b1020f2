/*
 * A life gauge bar whose fill is set directly, with a helper that computes the fill during an HP
 * and LP change.
 */
namespace TORVAVIA
{
    using UnityEngine;
    using UnityEngine.UI;

    public class Gauge : MonoBehaviour
    {
        [SerializeField]
        Image frontSprite;

        public void SetValue(float v)
        {
            frontSprite.fillAmount = v;
        }

        /// <summary>
        /// LP adds whole units under the HP fraction, the lerp runs on that sum, and modulo 1 keeps
        /// only the fraction. Example: going from hp 0.8, lp 2 to hp 0.6, lp 1 at t 0.5, the lerp
        /// of 1.8 and 0.6 is 1.2, shown as 0.2. At t 1 with no LP left, the result is 0.
        /// </summary>
        public static float GaugeValue(float hpFrom, int lpFrom, float hpTo, int lpTo, float t)
        {
            //始点終点が同じ場合
            if (hpFrom == hpTo && lpFrom == lpTo)
            {
                return hpFrom;
            }

            //範囲外
            if (t <= 0)
            {
                return hpFrom;
            }

            if (t >= 1)
            {
                if (lpTo <= 0)
                {
                    return 0;
                }
                else
                {
                    return hpTo;
                }
            }

            //HPとLPを合成して線形補間
            float v = Mathf.Lerp(hpFrom + lpFrom - 1, hpTo + lpTo - 1, t);

            //マイナスまで行くとループするので、マイナスは0に
            if (v <= 0)
            {
                v = 0;
            }

            //[0, 1]の範囲にする
            return v % 1;
        }
    }
}
