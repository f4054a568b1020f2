/*
 * Using this item loads the View/MusicList prefab, instantiates it and shows its MusicList
 * component.
 */
using UnityEngine;

namespace TORVAVIA
{
    /// <summary>
    /// MusicList
    /// </summary>
    public class MusicArticle : Article
    {
        public override void Use(Transform parent, SelectStages.ArticleList articleList)
        {
            var musicListPrefab = Resources.Load<GameObject>("View/MusicList");
            var go = Object.Instantiate(musicListPrefab);
            var list = go.GetComponent<MusicList>();

            list.Show();
        }
    }
}
