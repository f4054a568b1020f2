/*
 * Item that opens a ghost list when used. Picking a ghost asks for confirmation, then adds one
 * ability point for that ghost's current job, uses up one item, reports the new total and closes
 * the list.
 */
using UnityEngine;
using UnityEngine.UI;
using TORVAVIA.SelectStages;

namespace TORVAVIA {
    public class UnlockAbilityPointUpArticle : Article {
        public UnlockAbilityPointUpArticle() {
        }

        public override void Use(Transform parent, ArticleList articleList) {
            var selectGhostList = Instantiate(UIResource.Instance.ghostListPrefab, parent, false);
            // Cancelling the list destroys it, while answering No leaves it open for another
            // choice.
            selectGhostList.GetComponent<GhostList>().Show(ghost => {
                UIResource.Instance.CreateConfirmDialog(Localization.Get(ghost.Name)+ "に" + DisplayName + "を使いますか？", "Yes", "No", () => {
                    ghost.UnlockAbilityPoints[ghost.Job]++;
                    GameData.Instance.ArticleCounts[this]--;
                    // The list is destroyed and the article list refreshed only after the result
                    // dialog is acknowledged.
                    UIResource.Instance.CreateOkDialog("APがアップ！"+System.Environment.NewLine+"AP : " + ghost.UnlockAbilityPoints[ghost.Job] , "ok", () => {
                        Destroy(selectGhostList);
                        articleList.Refresh();
                    });
                }, () => {}, true);
            }, () => { Destroy(selectGhostList); });
        }
    }
}
