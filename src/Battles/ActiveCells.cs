/*
 * Draws a pulsing tinted sprite over each battlefield cell passed to Set, on one of four layers.
 * Set reuses the renderers from the previous call before instantiating new ones from cellPrefab,
 * and destroys any it did not reuse. Update then rewrites every sprite's alpha each frame from the
 * shared color, so the alpha given to SetColor is replaced by the pulse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public class ActiveCells : MonoBehaviour
    {
        /// <summary>
        /// Each value's integer is also the sprites' sortingOrder, so Zoc (3) draws over Area (2),
        /// Range (1) and Move (0).
        /// </summary>
        public enum Layer
        {
            Move,
            Range,
            Area,
            Zoc,
        }

        [SerializeField]
        private GameObject cellPrefab;
        private int sortingOrder;
        private Color color;
        private List<SpriteRenderer> sprites = new List<SpriteRenderer>();

        private void Update()
        {
            this.Refresh();
        }

        private void Refresh()
        {
            foreach(var sprite in this.sprites)
            {
                // The phase is offset by world position, so the pulse moves diagonally across the
                // cells. Alpha swings between 0.375 and 0.625; for example, sin(t) = 1 gives
                // 0.625.
                var t = Time.time * 4 - sprite.transform.position.x + sprite.transform.position.y;
                var a = Mathf.Sin(t) / 8 + 0.5f;

                var c = color;
                c.a = a;

                sprite.color = c;
            }
        }

        public void SetColor(Color color)
        {
            this.color = color;
            this.Refresh();
        }

        private void SetSortingOrder(int value)
        {
            if(this.sortingOrder == value)
            {
                return;
            }

            this.sortingOrder = value;

            foreach(var sprite in this.sprites)
            {
                sprite.sortingOrder = this.sortingOrder;
            }
        }

        public void Set(IEnumerable<Point2> cells, Layer sortingOrder)
        {
            this.SetSortingOrder((int)sortingOrder);

            // Zoc cells are drawn at 90% size. With a collision rect 1.5 wide and a = 1, the x
            // scale equals TileScale.x.
            var a = 1f;
            if(sortingOrder == Layer.Zoc)
            {
                a = 0.9f;
            }

            // Old renderers are taken from the end of the previous list and repositioned. Any that
            // are not reused are destroyed at the end, so an empty cells sequence clears the
            // layer.
            var sprites = this.sprites;
            this.sprites = new List<SpriteRenderer>();

            foreach(var cell in cells)
            {
                SpriteRenderer r;

                if(sprites.Count > 0)
                {
                    r = sprites[sprites.Count - 1];
                    sprites.RemoveAt(sprites.Count - 1);
                }
                else
                {
                    r = Instantiate(this.cellPrefab, this.transform, false).GetComponent<SpriteRenderer>();
                }

                var collision = Battle.Instance.BattleField.GetCellCollisionRect(cell);
                r.transform.position = collision.center;
                r.transform.localScale = new Vector3(
                    a * collision.width / 1.5f * Constants.TileScale.x,
                    a * collision.height / 1.5f * Constants.TileScale.y,
                    Constants.TileScale.z);

                r.color = color;
                r.sortingOrder = (int)sortingOrder;

                this.sprites.Add(r);
            }

            foreach(var sprite in sprites)
            {
                Destroy(sprite.gameObject);
            }
        }
    }
}
