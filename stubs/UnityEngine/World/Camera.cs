// Stand-in for UnityEngine's Camera: perspective and orthographic projection on the fixed 1280 x 720 screen, with screen/world conversions; nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] float m_NearClipPlane = 0.3f;
		[SerializeField] float m_FarClipPlane = 1000f;
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] float m_Depth;
		[SerializeField] TransparencySortMode m_TransparencySortMode = TransparencySortMode.Default;
		bool m_HasCustomAspect;
		float m_Aspect;
		bool m_HasCustomProjection;
		Matrix4x4 m_Projection;

		// the first enabled camera on an active object tagged "MainCamera", else null
		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (camera != null && camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		// the camera rendering now; nothing renders here, so none
		public static Camera current { get { return null; } }

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public TransparencySortMode transparencySortMode { get { return m_TransparencySortMode; } set { m_TransparencySortMode = value; } }

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// width over height of the screen, unless set
		public float aspect
		{
			get { return m_HasCustomAspect ? m_Aspect : (float)Screen.width / Screen.height; }
			set
			{
				m_Aspect = value;
				m_HasCustomAspect = true;
			}
		}

		public void ResetAspect()
		{
			m_HasCustomAspect = false;
		}

		// built from the field of view or orthographic size, aspect and clip planes, unless set
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_HasCustomProjection)
				{
					return m_Projection;
				}
				if (m_Orthographic)
				{
					float halfWidth = m_OrthographicSize * aspect;
					return Matrix4x4.Ortho(-halfWidth, halfWidth, -m_OrthographicSize, m_OrthographicSize, m_NearClipPlane, m_FarClipPlane);
				}
				return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
			}
			set
			{
				m_Projection = value;
				m_HasCustomProjection = true;
			}
		}

		public void ResetProjectionMatrix()
		{
			m_HasCustomProjection = false;
		}

		// camera space looks down -Z (OpenGL convention), while the camera's object looks along its +Z
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 worldToLocal = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * worldToLocal;
			}
		}

		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		// screen pixels from the bottom left; z is the distance in world units in front of the camera
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 viewport = WorldToViewportPoint(position);
			return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 cameraPoint = worldToCameraMatrix.MultiplyPoint(position);
			Vector4 clip = projectionMatrix * new Vector4(cameraPoint.x, cameraPoint.y, cameraPoint.z, 1f);
			return new Vector3((clip.x / clip.w + 1f) / 2f, (clip.y / clip.w + 1f) / 2f, -cameraPoint.z);
		}

		// the world point at the screen position, position.z world units in front of the camera
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 near;
			Vector3 far;
			ScreenToCameraLine(position, out near, out far);
			float t = (-position.z - near.z) / (far.z - near.z);
			Vector3 cameraPoint = Vector3.LerpUnclamped(near, far, t);
			return cameraToWorldMatrix.MultiplyPoint(cameraPoint);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		// a ray from the near clip plane through the screen position (its z is ignored)
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near;
			Vector3 far;
			ScreenToCameraLine(position, out near, out far);
			Matrix4x4 cameraToWorld = cameraToWorldMatrix;
			Vector3 worldNear = cameraToWorld.MultiplyPoint(near);
			Vector3 worldFar = cameraToWorld.MultiplyPoint(far);
			return new Ray(worldNear, worldFar - worldNear);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			return ScreenPointToRay(ViewportToScreenPoint(position));
		}

		// the camera-space points on the near and far clip planes under a screen position
		void ScreenToCameraLine(Vector3 position, out Vector3 near, out Vector3 far)
		{
			float ndcX = position.x / Screen.width * 2f - 1f;
			float ndcY = position.y / Screen.height * 2f - 1f;
			Matrix4x4 inverseProjection = projectionMatrix.inverse;
			near = inverseProjection.MultiplyPoint(new Vector3(ndcX, ndcY, -1f));
			far = inverseProjection.MultiplyPoint(new Vector3(ndcX, ndcY, 1f));
		}
	}
}
