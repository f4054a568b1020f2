using UnityEngine;

namespace TORVAVIA
{
	public enum WeatherType
	{
		Fine,			//晴れ
		Moon,			//満月
		Underground = 6,//地下(ダンジョン内)
		Sunset = 7,     //日没
		Sunrise = 9,
		Snow = 10,      //雪
		SkyHigh = 11,   //空の上
		MagiStorm = 12, //魔力の暴風
		ThunderStorm = 13, //雷嵐
		MagiStormHorizontal = 14, //魔力の暴風(横)
		MagiStormHorizontalSunset = 15, //魔力の暴風(横)+日没
	}
}
