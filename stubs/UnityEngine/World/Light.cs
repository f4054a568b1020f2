// Stand-in for UnityEngine's Light, its enums and Flare: a light component that keeps the values it is given and lights nothing.
namespace UnityEngine
{
	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3,
		Disc = 4
	}

	public enum LightRenderMode
	{
		Auto = 0,
		ForcePixel = 1,
		ForceVertex = 2
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2
	}

	public enum LightShadowResolution
	{
		FromQualitySettings = -1,
		Low = 0,
		Medium = 1,
		High = 2,
		VeryHigh = 3
	}

	// a lens flare asset: a blank placeholder
	public class Flare : Object
	{
	}

	public class Light : Behaviour
	{
		[SerializeField] LightType m_Type = LightType.Point;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] float m_Intensity = 1f;
		[SerializeField] float m_Range = 10f;
		[SerializeField] float m_SpotAngle = 30f;
		[SerializeField] float m_BounceIntensity = 1f;
		[SerializeField] float m_ColorTemperature = 6570f;
		[SerializeField] Texture m_Cookie;
		[SerializeField] float m_CookieSize = 10f;
		[SerializeField] Flare m_Flare;
		[SerializeField] int m_CullingMask = -1;
		[SerializeField] LightRenderMode m_RenderMode = LightRenderMode.Auto;
		[SerializeField] LightShadows m_Shadows = LightShadows.None;
		[SerializeField] float m_ShadowStrength = 1f;
		[SerializeField] float m_ShadowBias = 0.05f;
		[SerializeField] float m_ShadowNormalBias = 0.4f;
		[SerializeField] float m_ShadowNearPlane = 0.2f;
		[SerializeField] LightShadowResolution m_ShadowResolution = LightShadowResolution.FromQualitySettings;
		[SerializeField] int m_ShadowCustomResolution = -1;
		[SerializeField] bool m_AlreadyLightmapped;

		public LightType type { get { return m_Type; } set { m_Type = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
		public float range { get { return m_Range; } set { m_Range = value; } }
		public float spotAngle { get { return m_SpotAngle; } set { m_SpotAngle = value; } }
		public float bounceIntensity { get { return m_BounceIntensity; } set { m_BounceIntensity = value; } }
		public float colorTemperature { get { return m_ColorTemperature; } set { m_ColorTemperature = value; } }
		public Texture cookie { get { return m_Cookie; } set { m_Cookie = value; } }
		public float cookieSize { get { return m_CookieSize; } set { m_CookieSize = value; } }
		public Flare flare { get { return m_Flare; } set { m_Flare = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public LightRenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
		public LightShadows shadows { get { return m_Shadows; } set { m_Shadows = value; } }
		public float shadowStrength { get { return m_ShadowStrength; } set { m_ShadowStrength = value; } }
		public float shadowBias { get { return m_ShadowBias; } set { m_ShadowBias = value; } }
		public float shadowNormalBias { get { return m_ShadowNormalBias; } set { m_ShadowNormalBias = value; } }
		public float shadowNearPlane { get { return m_ShadowNearPlane; } set { m_ShadowNearPlane = value; } }
		public LightShadowResolution shadowResolution { get { return m_ShadowResolution; } set { m_ShadowResolution = value; } }
		public int shadowCustomResolution { get { return m_ShadowCustomResolution; } set { m_ShadowCustomResolution = value; } }
		public bool alreadyLightmapped { get { return m_AlreadyLightmapped; } set { m_AlreadyLightmapped = value; } }
	}
}
