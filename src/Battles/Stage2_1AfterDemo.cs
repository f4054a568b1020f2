/*
 * Plays a scripted after-battle scene. Music and the letterbox start, two characters appear, and a
 * dialogue runs. A third character is then brought in mid-scene, and the dialogue resumes before
 * the letterbox closes.
 */
using System.Collections;
using StageResultType = TORVAVIA.BattleResultType;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public class Stage2_1AfterDemo : BattleDemoScript
    {
        [SerializeField]
        private Music bgm;

        protected override IEnumerator ProcessCoroutine()
        {
            MusicManager.Instance.Play(bgm);
            ShowLetterBox();

            // Neither call is awaited; only the F1 friend passes true for rightAngle.
            CreateFriend("E1", ShellTypeExpand.Load(ShellType.宿屋娘), 0, 0, false, 0, false, false);
            CreateFriend("F1", ShellTypeExpand.Load(ShellType.サモナー), 0, 0, true, 0, false, false);
            // This pause is the only delay between starting E1 and F1 and the first line of
            // dialogue.
            yield return new WaitForSeconds(1f);
            yield return Talk(0, TalkerType.主人公, Localization.Get("Script.Battle.After.0"));
            yield return Talk(1, TalkerType.宿屋, Localization.Get("Script.Battle.After.1"));
            // The talk window is closed before E2 is created, so its arrival plays with no
            // dialogue on screen.
            HideTalkSystem();
            // Unlike E1 and F1, this creation is waited on before the next line, and it passes
            // true as its seventh argument.
            yield return CreateFriend("E2", ShellTypeExpand.Load(ShellType.巫女), 0, 0, false, 0, true, false);
            yield return Talk(1, TalkerType.巫女_ピンチ, Localization.Get("Script.Battle.After.2"));
            yield return Talk(1, TalkerType.巫女_シリアス, Localization.Get("Script.Battle.After.3"));
            yield return Talk(0, TalkerType.主人公_驚き, Localization.Get("Script.Battle.After.4"));
            yield return Talk(1, TalkerType.巫女, Localization.Get("Script.Battle.After.5"));
            yield return Talk(1, TalkerType.巫女_シリアス, Localization.Get("Script.Battle.After.6"));
            yield return Talk(0, TalkerType.主人公, Localization.Get("Script.Battle.After.7"));
            HideTalkSystem();
            // The last line comes right after a close of the talk window, and no HideTalkSystem
            // follows it before the letterbox is hidden.
            yield return Talk(1, TalkerType.宿屋_笑顔, Localization.Get("Script.Battle.After.8"));

            HideLetterBox();
        }
    }
}
