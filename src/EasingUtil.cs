namespace TORVAVIA
{
	/// <summary>
	/// Easing curves as f(start, end, value): the value between start and end at value, where
	/// value runs from 0 to 1.
	/// </summary>
	public static class EasingUtil
	{
		public static float linear(float start, float end, float value)
		{
			return start + (end - start) * value;
		}


		public static float easeOutCubic(float start, float end, float value)
		{
			var u = value - 1;
			return start + (end - start) * (u * u * u + 1);
		}


		public static float easeOutQuart(float start, float end, float value)
		{
			var u = value - 1;
			return start + (end - start) * (1 - u * u * u * u);
		}


		/// <summary>
		/// Overshoots the end by about a tenth of the way, then settles back on it.
		/// </summary>
		public static float easeOutBack(float start, float end, float value)
		{
			const float s = 1.70158f;
			var u = value - 1;
			return start + (end - start) * (u * u * ((s + 1) * u + s) + 1);
		}
	}
}
