/*
 * Holds one settable flag, StartInitialStage; the constructor sets nothing.
 */
using TORVAVIA.SelectStages;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORVAVIA.SelectStages
{
    public class Builder
    {
        public bool StartInitialStage { get; set; }

        public Builder()
        {
        }
    }
}
