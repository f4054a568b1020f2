/*
 * Runs the summon flow: it loads the name table, then has the player pick a race and then a job.
 * It generates a name the party does not already use and asks for confirmation. Confirming creates
 * a level-1 ghost with that job, adds it to the game data and removes this object after the
 * notice. Canceling the race pick removes it at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORVAVIA.SelectStages.CreateSlaves;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class CreateSlave : MonoBehaviour
    {
        [SerializeField]
        SelectRace selectRace;
        [SerializeField]
        SelectJob selectJob;

        IEnumerator Start()
        {
            var characterNameLoader = CharacterName.LoadAsync();
            yield return characterNameLoader;
            var characterName = characterNameLoader.Asset;

            selectRace.Show(shell =>
            {
                selectJob.Show(shell, job =>
                {
                    // Names already in the party are passed to the name choice so the generated
                    // name is not one of them.
                    var usedNames = GameData.Instance.PartyGhosts.Select(a => a.Name).ToList();
                    var name = characterName.Choice(shell.SexType, usedNames);
                    var builder = new StringBuilder();
                    builder.Append("名前:").AppendLine(Localization.Get(name));
                    builder.Append("種族:").AppendLine(shell.DisplayName);
                    builder.Append("ジョブ:").AppendLine(Localization.Get(job.DisplayName));
                    builder.Append("これで良いですか？");
                    // The ghost is only created when the player confirms. Canceling the job pick
                    // just hides the job selector.
                    UIResource.Instance.CreateConfirmDialog(builder.ToString(), "yes", "no", () => OnSubmitted(name, shell.ShellType, job));
                }, () => selectJob.gameObject.SetActive(false));
            }, OnCanceled);
        }

        void OnSubmitted(string name, ShellType shell, Job job)
        {
            var ghost = GameData.Instance.CreateGhost(shell);
            ghost.Name = name;
            ghost.SetInitialStatusAtParty(1, job);
            GameData.Instance.AddSlave(ghost);
            UIResource.Instance.CreateNotice("召喚した！", () => Destroy(gameObject));
        }

        void OnCanceled()
        {
            Destroy(gameObject);
        }
    }
}
