// Engine stand-in: rendering, audio and particles as blank placeholders that keep their state and draw or sound
// nothing; assets (sprites, materials, clips, textures, meshes, text) as named placeholders; attributes.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Material[] materials = new Material[] { new Material() };
		public bool castShadows, receiveShadows;
	}
	public class MeshRenderer : Renderer {}
	public class SkinnedMeshRenderer : Renderer {}
	public class TrailRenderer : Renderer { public float time; }
	public class ParticleSystemRenderer : Renderer {}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool playOnAwake;
		public bool loop;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() {}
		internal override void EngineEnable() { if (playOnAwake) isPlaying = true; }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f;
		public bool loop, mute;
		public AudioRolloffMode rolloffMode;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, even for a clip that does not loop, unlike Unity, where
		/// it turns false once the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
	public class AudioClip : Object {}

	public class Sprite : Object {}
	public class Shader : Object
	{
		public static void WarmupAllShaders() {}
	}
	public class Material : Object
	{
		public Color color = Color.white;
		/// <summary>
		/// Ignores propertyName and always sets color, unlike Unity, where only the main color
		/// property maps to material.color and other names set other shader properties.
		/// </summary>
		public void SetColor(string propertyName, Color c) { color = c; }
	}
	public class Texture : Object {}
	public enum TextureFormat { ARGB32, RGB24, RGBA32 }
	public class Texture2D : Texture
	{
		public int width, height;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		/// <summary>
		/// Copies no pixels, unlike Unity, which reads pixels from the screen into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) {}
		public void Apply() {}
	}
	public class Mesh : Object
	{
		public void CombineMeshes(CombineInstance[] combine) {}
	}
	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}
	public class MeshFilter : Component
	{
		public Mesh mesh, sharedMesh;
	}
	public class TextAsset : Object
	{
		public string text;
	}

	// The bridge to Android's Java classes: there is no device here, so calls reach nothing and objects come back
	// as further blank bridges.
	public delegate void AndroidJavaRunnable();
	public class AndroidJavaObject : IDisposable
	{
		public void Call(string methodName, params object[] args) {}
		public T Call<T>(string methodName, params object[] args) { return Blank<T>(); }
		public T GetStatic<T>(string fieldName) { return Blank<T>(); }
		static T Blank<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T); }
		public void Dispose() {}
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) {}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute {}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) {} }
}
