/*
 * Opens the stage battle. The summoner and a pirate are deployed and a dialogue plays. Five more
 * enemies then arrive one after another, slaves are deployed, and the goal is shown with the
 * pirate as its target. The stage has no treasure table and gives one fixed reward item.
 */
using System.Collections;
using StageResultType = TORVAVIA.BattleResultType;
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public class Stage2_1BattleStart : BattleStartScript
    {
        [SerializeField]
        private Music bgm;

        protected override IEnumerator ProcessCoroutine()
        {
            MusicManager.Instance.Play(bgm);
            ShowLetterBox();
            yield return DeploySummoner();
            // The creation is kept in a variable so that its Unit can be named as the target after
            // the other enemies arrive. Yielding it on the next line waits for it to finish.
            var pirate = CreateEnemy("E1", ShellTypeExpand.Load(ShellType.パイレーツ3), 36, 5, playMotion: true);
            yield return pirate;

            // 会話
            yield return new WaitForSeconds(1f);
            yield return Talk(1, TalkerType.ライバル_怒り, Localization.Get("Script.Battle.Start.0"));
            yield return Talk(0, TalkerType.主人公_怒り, Localization.Get("Script.Battle.Start.1"));
            yield return Talk(0, TalkerType.主人公_怒り, Localization.Get("Script.Battle.Start.2"));
            yield return Talk(1, TalkerType.ライバル_攻撃, Localization.Get("Script.Battle.Start.3"));
            yield return Talk(0, TalkerType.主人公, Localization.Get("Script.Battle.Start.4"));
            yield return Talk(1, TalkerType.ライバル, Localization.Get("Script.Battle.Start.5"));
            yield return Talk(1, TalkerType.ライバル_攻撃, Localization.Get("Script.Battle.Start.6"));
            yield return Talk(0, TalkerType.主人公_シリアス, Localization.Get("Script.Battle.Start.7"));

            HideTalkSystem();
            // Each creation is waited on before the next starts, so the five enemies appear one at
            // a time. All of them reuse the id E1 that the pirate also used.
            yield return CreateEnemy("E1", ShellTypeExpand.Load(ShellType.ヒーラーE3), 30, 3, playMotion: true);
            yield return CreateEnemy("E1", ShellTypeExpand.Load(ShellType.メイジE3), 30, 3, playMotion: true);
            yield return CreateEnemy("E1", ShellTypeExpand.Load(ShellType.アーチャーE3), 30, 2, playMotion: true);
            yield return CreateEnemy("E1", ShellTypeExpand.Load(ShellType.アーチャーE2), 30, 0, playMotion: true);
            yield return CreateEnemy("E1", ShellTypeExpand.Load(ShellType.ウォリアーE3), 30, 2, playMotion: true);
            yield return DeploySlaves();
            // The goal points at the unit from the first creation, which was waited on before the
            // dialogue began.
            yield return ShowPurpose(pirate.Unit);

            HideLetterBox();
        }

        public sealed override IEnumerable<KeyValuePair<int, object>> Treasures
        {
            get
            {
                // No treasure table, and the sealed override keeps subclasses from adding one.
                return null;
            }
        }

        public override Article[] RewardArticles
        {
            get
            {
                // Loads the reward item by name each time the property is read and returns a new
                // one-element array.
                return new Article[] { TORVAVIA.Article.Load("氷の剣") };
            }
        }
    }
}
