/*
 * Chapter ids whose thousands digit is the chapter; main stages count up from 1, and extra stages
 * sit at 501 or above.
 */
namespace TORVAVIA
{
	public enum ChapterType
	{
		/// <summary>
		/// Prototype is 0, so it is the default value.
		/// </summary>
		Prototype = 0,

		Stage1_1 = 1001,
		/// <summary>
		/// Shop takes the next number in the first chapter's range.
		/// </summary>
		Shop = 1002,

		Stage2_1 = 2001,
		Stage2_2 = 2002,
		Stage2_3 = 2003,
		Stage2_4 = 2004,
		Stage2_5 = 2005,
		/// <summary>
		/// Extra stages are numbered in list order, not by parent stage, so Stage2_3_1 is 2502.
		/// </summary>
		Stage2_1_1 = 2501,
		Stage2_3_1 = 2502,
		Stage2_3_2 = 2503,
		Stage2_5_1 = 2504,
		Stage2_5_2 = 2505,

		Stage3_1 = 3001,
		Stage3_2 = 3002,
		Stage3_3 = 3003,
		Stage3_4 = 3004,
		Stage3_5 = 3005,
		Stage3_2_1 = 3501,
		Stage3_2_2 = 3502,
		Stage3_5_1 = 3503,
		Stage3_5_2 = 3504,
		Stage3_5_3 = 3505,

		Stage4_1 = 4001,
		Stage4_2 = 4002,
		Stage4_3 = 4003,
		Stage4_4 = 4004,
		Stage4_5 = 4005,
		Stage4_2_1 = 4501,
		Stage4_2_2 = 4502,
		Stage4_3_1 = 4503,
		Stage4_4_1 = 4504,

		Stage5_1 = 5001,
		Stage5_2 = 5002,
		Stage5_3 = 5003,
		Stage5_4 = 5004,
		Stage5_5 = 5005,
		Stage5_6 = 5006,
		Stage5_3_1 = 5501,
		Stage5_5_1 = 5502,
		Stage5_5_2 = 5503,
		Stage5_5_3 = 5504,
		Stage5_5_4 = 5505,

		Stage6_1 = 6001,
		Stage6_2 = 6002,
		Stage6_3 = 6003,
		Stage6_1_1 = 6502,
	}
}
