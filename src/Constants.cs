/*
 * Central constants for cell and tile sizing, camera angles, combat multipliers, party and
 * equipment limits, input names, scene names, currency labels and levelling rates.
 */
using UnityEngine;


namespace TORVAVIA {
	public static class Constants {
		/// <summary>
		/// 管理番号
		/// この値をバージョン情報ダイアログに書いて一致することを確認することで、ビルドが管理されたものであると確認できるようにする
		/// </summary>
		public const int VersionCode = 1;
		public const string Version = "demo version 0.01";

		public static readonly Vector3 TileScale = new Vector3(1f, 1f, 1f);
		public const float  CellWidth = 1.5f;
		public const float  CellHeight = 1.5f;

		public const float  DefaultCameraRotationY = 0f;
		/// <summary>
		/// CameraRotationX is static readonly while the Y default is const, so only the Y value is
		/// inlined where it is used.
		/// </summary>
		public static readonly float  CameraRotationX = 0f;

		/// <summary>
		/// Resolved once at class initialization; LayerMask.NameToLayer returns -1 if no layer has
		/// this name.
		/// </summary>
		public static readonly int DefaultLayer = LayerMask.NameToLayer("Default");

		public const float  CriticalBoost = 1.5f;
		public const float  HighCriticalBoost = 2f;
		public const float  AntiFamilyBoost = 1.5f;

		public const int  MaxEquipArticleCount = 4;
		public const int  MaxBattleMemberSlaveCount = 5;

		public const int  MaxGhostNameLength = 6;
		public const int  MaxPartyGhostCount = 65;

		/// <summary>
		/// バトル終了時にエネミーパーティの装備を全て表示するのではなく、任意の数だけを表示する
		/// </summary>
		public const int EnemyArticleConsumableCount = 4;

		/// <summary>
		/// 攻撃(ワザ)アニメーションの長さ
		/// </summary>
		public const float  AttackMotionDuration = 0.19999999f;

		/// <summary>
		/// ボタン入力
		/// </summary>
		public static class Button {
			/// <summary>
			/// These strings must match names defined in the project's input settings.
			/// </summary>
			public const string Submit = "Submit";
			public const string Cancel = "Cancel";
			public const string Reset = "Reset";
			public const string Vertical = "Vertical";
			public const string Horizontal = "Horizontal";
		}

		/// <summary>
		/// Because these switches are const, their values are copied into each caller at build
		/// time, so changing one needs a rebuild of the code that reads it.
		/// </summary>
		public static class Development {
			public const bool AllStagesSelectable = false;
			public const bool StartInitialStageFirst = true;
		}

		public static class Language {
			public const string Japanese = "jpn";
			public const string English = "eng";
		}

		public const string TitleSceneName = "Title";
		public const string BattleSceneName = "Battle";
		public const string EndingSceneName = "Ending";
		public const string SelectStageSceneName = "SelectStage";
		public const string PrologueSceneName = "Prologue";
		public const string AdventureSceneName = "Adventure";

		public const string MoneyCurrency = "G";
		public const string UnlockAbilityPointCurrency = "AP";

		public const int ExperienePerLevel = 100;
		public const int UnlockAbilityPointPerLevel = 1;

		public const string VersionUrl = "http://updates.example/mst/info_trial_c92.json";
		public const string UpdateUrl = "http://updates.example/mst/";
    }
}
