/*
 * Plays the opening scene. The letterbox is shown, Play is called with null, and the screen fades
 * in. After a one-second pause, five dialogue lines between two speakers play, and then the
 * letterbox closes.
 */
using System.Collections;
using System.Collections.Generic;
using TORVAVIA.SelectStages;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class PrologueEvent : SymbolScript
    {
        protected override IEnumerator ProcessCoroutine()
        {
            ShowLetterBox();
            MusicManager.Instance.Play(null);
            Fade.Instance.FadeIn();
            // The one-second wait separates the start of the fade-in from the first line of
            // dialogue.
            yield return new WaitForSeconds(1f);
            yield return Talk(0, TalkerType.主人公_笑顔, Localization.Get("Script.Intro.0"));
            yield return Talk(0, TalkerType.主人公, Localization.Get("Script.Intro.1"));
            yield return Talk(1, TalkerType.巫女, Localization.Get("Script.Intro.2"));
            yield return Talk(1, TalkerType.巫女_笑顔, Localization.Get("Script.Intro.3"));
            yield return Talk(0, TalkerType.主人公_笑顔, Localization.Get("Script.Intro.4"));
            HideLetterBox();
        }
    }
}
