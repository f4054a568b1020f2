/*
 * Chooses which of billboardCount evenly spaced view images to show, from the angle between the
 * parent's X axis and the camera's right and forward axes.
 */
using UnityEngine;

namespace TORVAVIA
{
    public static class BillboardUtil
    {
        /// <summary>
        /// 角度からインデックスを得る
        /// </summary>
        /// <param name="camera">カメラ</param>
        /// <param name="billboardObj">ビルボードの親</param>
        /// <param name="billboardCount">ビルボードの数</param>
        /// <param name="offset">オフセット</param>
        public static int GetIndex(Camera camera, Transform billboardObj, int billboardCount, bool offset)
        {
            // The billboard object must have a parent, whose world X axis is compared with the
            // camera.
            var left = billboardObj.parent.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0));
            var right = camera.transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0));
            var forward = camera.transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 0, 1));

            // カメラから見たオブジェクトの方向
            var a = Vector3.Dot(left, right);
            var b = Vector3.Dot(left, forward);

            // degree
            var value = Mathf.Atan2(b, a) * Mathf.Rad2Deg;

            // index
            var sectorWidth = 360f / billboardCount;
            // The offset shifts sector edges by half a sector, so index 0 is centred on 0 degrees
            // instead of starting there.
            if (offset)
            {
                value += sectorWidth / 2;
                if (value > 360)
                {
                    value -= 360;
                }
            }
            if (value < 0)
            {
                value += 360;
            }

            // Example with 8 images: sectors are 45 degrees; a parent X axis along the camera's
            // forward gives 90, plus 22.5 with offset, so index 2.
            return (int)(value / sectorWidth);
        }
    }
}
