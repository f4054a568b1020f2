/*
 * Builds a TiledMap from the assigned asset when the component starts and spawns it under this
 * transform over several frames, setting Finished once done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORVAVIA;
using TORVAVIA.Battles;

namespace TORVAVIA
{
    public class TiledMapLoader : MonoBehaviour
    {
        [SortingLayer]
        [SerializeField] int sortingLayer;

        [SerializeField] TiledMapFile tiledMapFile;

        [SerializeField]
        float cellSize = 1f;

        public bool Finished { get; private set; }

        IEnumerator Start()
        {
            Finished = false;
            var map = new TiledMap(tiledMapFile);
            yield return map.Instantiate(transform, GetCellPosition, BattleResource.Instance.CreateTile, sortingLayer);
            Finished = true;
        }

        Vector3 GetCellPosition(int x, int y)
        {
            return new Vector3(cellSize * x + cellSize/2, cellSize * y + cellSize/2, 0f);
        }
    }
}
