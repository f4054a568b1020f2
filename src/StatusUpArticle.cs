/*
 * An item that raises one status of a chosen ghost. Its price rises with each purchase of the same
 * status type. Use opens a ghost list and stops at the cap if one applies. It then confirms,
 * applies the raise, spends one item and shows the old and new values before it closes the list
 * and refreshes the item list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
    public class StatusUpArticle : Article
    {
        /// <summary>
        /// 強化の上限値
        /// </summary>
        static readonly Dictionary<StatusType, int> MaxStatusUpCounts =
            new Dictionary<StatusType, int>()
            {
                { StatusType.回避, 50 },
            };

        [SerializeField]
        StatusType status;

        public StatusType Status => status;
        public override int Price
        {
            get
            {
                // Base price times one plus the purchases so far, e.g. base 100 after two
                // purchases gives 300.
                return base.Price * (1 + GameData.Instance.BoughtStatusUpArticleCounts[Status]);
            }
        }

        /// <summary>
        /// Increments the purchase count, so the next Price read is higher.
        /// </summary>
        public override void OnBought()
        {
            GameData.Instance.BoughtStatusUpArticleCounts[Status]++;
        }

        public override void Use(Transform parent, SelectStages.ArticleList articleList)
        {
            //強化したいユニットを探す画面を取得する
            var selectGhostList = Object.Instantiate(UIResource.Instance.ghostListPrefab, parent, false);

            selectGhostList.GetComponent<SelectStages.GhostList>().Show(
                ghost =>
                {
                    if (MaxStatusUpCounts.TryGetValue(status, out int maxCount) && ghost.GetStatusUppedCount(status) >= maxCount)
                    {
                        UIResource.Instance.CreateOkDialog("これ以上" + status + "を上げられません", "ok", null);
                        return;
                    }

                    UIResource.Instance.CreateConfirmDialog(
                        Localization.Get(ghost.Name) + "に" + DisplayName + "を使いますか？",
                        "Yes", "No",
                        () =>
                        {
                            // The final status is read before and after StatusUp so the dialog can
                            // show the change as old→new.
                            int statusValue = ghost.ComputeUnitStatus(PartyType.Friend, 0).FinalStatus[status];
                            ghost.StatusUp(Status);
                            GameData.Instance.ArticleCounts[this]--;

                            int newStatusValue = ghost.ComputeUnitStatus(PartyType.Friend, 0).FinalStatus[status];

                            UIResource.Instance.CreateOkDialog(Status + "がアップ！" + System.Environment.NewLine + statusValue + "→" + newStatusValue, "ok", () =>
                            {
                                // The list is destroyed and the item list refreshed only after the
                                // player dismisses the result dialog.
                                Object.Destroy(selectGhostList);

                                articleList.Refresh();
                            });
                        },
                        () => { },
                        true);
                },
                () =>
                {
                    // The cancel callback just closes the ghost list without using the item.
                    Object.Destroy(selectGhostList);
                },
                null);
        }
    }
}
