// Stand-in for the Unity engine's built-in components: camera, light, renderer, audio and physics.
// They keep what the scripts set; 2D physics is not simulated (contacts come from the host), and one
// plain camera model serves both ScreenPointToRay and the host's touches.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal static readonly Vector2 ScreenCentre = new Vector2(640, 360);
		internal const float PixelsPerUnit = 100;

		public float fieldOfView = 60;

		public static Camera main
		{
			get
			{
				// Falls back to any enabled camera when none is tagged MainCamera, unlike Unity,
				// which gives null in that case.
				Camera[] cameras = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
				return cameras.FirstOrDefault(c => c.tag == "MainCamera") ?? cameras.FirstOrDefault();
			}
		}

		// looks along +z: the screen's centre is at the camera, PixelsPerUnit pixels for each unit
		public Ray ScreenPointToRay(Vector3 point)
		{
			Vector3 c = transform.position;
			return new Ray(new Vector3(c.x + (point.x - ScreenCentre.x) / PixelsPerUnit, c.y + (point.y - ScreenCentre.y) / PixelsPerUnit, c.z), new Vector3(0, 0, 1));
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
		public float range = 10;
	}

	public class Material
	{
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public int renderQueue = 2000;
	}

	public class Renderer : Behaviour
	{
		Material own;

		public Material material { get { return own ?? (own = new Material()); } set { own = value; } }
		public Material[] materials { get { return new[] { material }; } }

		internal override void Cloned()
		{
			if (own != null) own = new Material { mainTextureOffset = own.mainTextureOffset, mainTextureScale = own.mainTextureScale, renderQueue = own.renderQueue };
		}
	}

	public class AudioClip : Object
	{
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// Only the name is kept and the length, channels and frequency are ignored, unlike
			// Unity, which makes a clip holding that much sample data.
			return new AudioClip { name = name };
		}
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour
	{
		bool paused;

		public AudioClip clip;
		public float volume = 1;
		public bool loop, playOnAwake = true, ignoreListenerVolume;
		public AudioRolloffMode rolloffMode;
		public float maxDistance = 500, spatialBlend;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			paused = false;
			if (!loop && clip != null) Host.ClipsPlayed.Add(clip.name);
		}
		public void Stop() { isPlaying = false; paused = false; }
		public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
		public void UnPause() { if (paused) { isPlaying = true; paused = false; } }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
		{
			Host.ClipsPlayed.Add(clip == null ? "(none)" : clip.name);
		}
	}

	public class AudioListener : Behaviour { }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public bool isKinematic;

		/// <summary>
		/// Adds the force straight to velocity, unlike Unity, whose default force mode divides by
		/// mass and applies the force over the physics step.
		/// </summary>
		public void AddForce(Vector2 force) { velocity += force; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D { }

	public class Collision2D
	{
		public Collider2D collider;
		public Vector2 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
	}

	public class Collider : Behaviour { }

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public static class Physics
	{
		// the nearest active box collider along the ray, within maxDistance
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled))
			{
				Vector3 c = box.transform.position + box.center, half = box.size / 2;
				float near = 0, far = maxDistance;
				float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] lo = { c.x - half.x, c.y - half.y, c.z - half.z }, hi = { c.x + half.x, c.y + half.y, c.z + half.z };
				for (int i = 0; i < 3 && near <= far; i++)
				{
					if (d[i] == 0) { if (o[i] < lo[i] || o[i] > hi[i]) far = -1; continue; }
					float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
					near = Mathf.Max(near, Mathf.Min(t1, t2));
					far = Mathf.Min(far, Mathf.Max(t1, t2));
				}
				if (near <= far && near < hit.distance) hit = new RaycastHit { collider = box, distance = near };
			}
			return hit.collider != null;
		}
	}
}
