/*
 * Map symbol component that shows a chapter, title and description. It hands execution and cleared
 * state to the SymbolScript on the same object. It is selectable only when every attached
 * SymbolSelectability agrees, and it counts as an end point while uncleared unless a subclass
 * overrides that.
 */
using System;
using System.Linq;
using TORVAVIA.SelectStages;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(SymbolScript), typeof(SymbolSelectability))]
    public class Symbol : MonoBehaviour
    {
        private SymbolScript eventScript;
        private SymbolSelectability[] selectabilities;

        private SymbolScript EventScript
        {
            get
            {
                // Looked up on first use and then cached; RequireComponent makes sure a
                // SymbolScript is present on the object.
                return eventScript ?? (eventScript = GetComponent<SymbolScript>());
            }
        }

        private SymbolSelectability[] Selectabilities
        {
            get
            {
                // All attached conditions are collected once, on first use, and that array is
                // reused for every later check.
                return selectabilities ?? (selectabilities = GetComponents<SymbolSelectability>());
            }
        }

        [SerializeField]
        private string chapter;

        [SerializeField]
        private string title;

        [Multiline]
        [SerializeField]
        private string description;

        public string Chapter
        {
            get
            {
                return chapter;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
        }

        public void Execute(IScriptPlatform platform, Action callback)
        {
            // The platform and callback pass straight through to the script's task-manager run.
            EventScript.ExecuteByTaskManager(platform, callback);
        }

        public bool IsCleared
        {
            get
            {
                return EventScript.IsCleared;
            }
        }

        public virtual bool IsEndPoint
        {
            get
            {
                // A cleared symbol stops being an end point, and OptionalSymbol overrides this to
                // never be one.
                return !IsCleared;
            }
        }

        public bool IsSelectable
        {
            get
            {
                // Every condition must be true. For example, DefaultSymbolSelectability plus
                // LoseCountGreaterThan needs an uncleared chapter and enough losses.
                // RequireComponent keeps at least one condition on the object.
                return Selectabilities.All(a => a.IsSelectable);
            }
        }

        public ChapterType ChapterType
        {
            get
            {
                return EventScript.ChapterType;
            }
        }
    }
}
