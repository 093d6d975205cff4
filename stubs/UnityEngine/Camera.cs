// Engine stand-in: Camera, a perspective projection over the whole screen (Screen.width x Screen.height pixels,
// origin bottom-left) from the camera transform's pose: vertical fieldOfView in degrees (default 60), aspect
// Screen.width/Screen.height unless set. Camera.main is the first active, enabled camera tagged MainCamera.
// Resource fields: { "type": "Camera", "fieldOfView": 60 } ("aspect" only to override the screen's).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float near = 0.3f;
		public float fieldOfView = 60f;
		float aspectSet;

		public float aspect
		{
			get { return aspectSet > 0 ? aspectSet : (float)Screen.width / Screen.height; }
			set { aspectSet = value; }
		}

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
					if (go.tag == "MainCamera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}

		// Half the view's height at distance 1.
		float Tan { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = position.x / Screen.width * 2f - 1f, y = position.y / Screen.height * 2f - 1f;
			Vector3 local = new Vector3(x * Tan * aspect, y * Tan, 1f);
			Quaternion q = transform.rotation;
			return new Ray(transform.position + q * (local * near), q * local);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x = l.x / (l.z * Tan * aspect), y = l.y / (l.z * Tan);
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, l.z);
		}
	}
}
