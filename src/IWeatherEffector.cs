/*
 * Exposes a LightingController through a read-only property.
 */
namespace TORVAVIA
{
	public interface IWeatherEffector
	{
		LightingController LightingController { get; }
	}
}
