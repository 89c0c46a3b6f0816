// Stand-in for the Unity engine's devices and renderer (Camera, AudioSource, AudioClip, Animation,
// AnimationState, AnimationClip, Renderer, SkinnedMeshRenderer, Mesh, BoxCollider, LayerMask,
// Material, Texture, Texture2D, TextAsset, the old GUI with GUITexture, GUISkin, GUIStyle and Event,
// Graphics, and their enums): state is kept (what plays, for how long, which texture a material
// holds, where a camera looks), nothing is heard or drawn. Camera.ScreenToWorldPoint is computed for
// real, as ivy is drawn through it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Loop = 2, Clamp = 1 }
	public enum AnimationCullingType { BasedOnRenderers = 1 }
	public enum CameraClearFlags { Skybox = 1, Nothing = 4 }
	public enum EventType { Layout = 8, Repaint = 7 }
	public enum TextAnchor { LowerRight }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect pixelRect = new Rect(0, 0, Screen.width, Screen.height);
		public Matrix4x4 projectionMatrix;
		public void CopyFrom(Camera c)
		{
			fieldOfView = c.fieldOfView; nearClipPlane = c.nearClipPlane; farClipPlane = c.farClipPlane; depth = c.depth;
			cullingMask = c.cullingMask; clearFlags = c.clearFlags; pixelRect = c.pixelRect;
			transform.position = c.transform.position; transform.rotation = c.transform.rotation;
		}
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public static Camera main
		{
			get
			{
				foreach (GameObject o in Engine.Objects())
					foreach (Camera c in o.GetComponents<Camera>())
						if (c.enabled && o.activeInHierarchy) return c;
				return null;
			}
		}
		/// <summary>The point at distance z in front of the camera, under screen pixel (x, y).</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float half_h = p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float half_w = half_h * aspect;
			Vector3 local = new Vector3((p.x / Screen.width * 2f - 1f) * half_w, (p.y / Screen.height * 2f - 1f) * half_h, p.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		bool mPlaying;
		float mStart;
		/// <summary>Plays until stopped, or, when not looping, until the clip's length has passed.</summary>
		public bool isPlaying
		{
			get { return mPlaying && gameObject.activeInHierarchy && clip != null && (loop || Time.time - mStart < clip.length); }
		}
		public void Play() { mPlaying = true; mStart = Time.time; }
		public void Stop() { mPlaying = false; }
		public void Pause() { mPlaying = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 pos) { }
	}

	public class AnimationClip : Object
	{
		public float frameRate = 30f;
	}

	public class AnimationState
	{
		public WrapMode wrapMode;
		public float time, length;
		public AnimationClip clip = new AnimationClip();
		public float normalizedTime { get { return length > 0 ? time / length : 0; } }
	}

	/// <summary>Keeps which motion plays; a placeholder model's motions have no length, so they end at once.</summary>
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();
		string mPlaying;
		float mStart;
		public AnimationCullingType cullingType;
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!mStates.TryGetValue(name, out s)) mStates[name] = s = new AnimationState();
				return s;
			}
		}
		public bool Play(string name) { this[name].time = 0; mPlaying = name; mStart = Time.time; return true; }
		public void CrossFade(string name, float sec) { Play(name); }
		public bool isPlaying
		{
			get
			{
				if (mPlaying == null) return false;
				AnimationState s = this[mPlaying];
				s.time = Time.time - mStart;
				return s.wrapMode == WrapMode.Loop || s.time < s.length;
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Mesh : Object { }

	public class BoxCollider : Component
	{
		public Vector3 center, size = Vector3.one;
	}

	public static class LayerMask
	{
		public static int NameToLayer(string name) { return name == "NGUI" ? 8 : -1; }
	}

	/// <summary>The GUI event: scripts' OnGUI runs once a frame, as the repaint pass.</summary>
	public class Event
	{
		public EventType type = EventType.Repaint;
		public static Event current = new Event();
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
	}

	public class Material : Object
	{
		public Texture mainTexture;
		Dictionary<string, float> mFloats = new Dictionary<string, float>();
		public void SetFloat(string prop, float v) { mFloats[prop] = v; }
		public Material() { }
		public Material(Material src) { if (src != null) { name = src.name; mainTexture = src.mainTexture; } }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture { }

	public class TextAsset : Object
	{
		public TextAsset(byte[] data) { bytes = data; }
		public byte[] bytes { get; private set; }
	}

	public class GUITexture : Behaviour
	{
		public Color color;
	}

	public class GUISkin : Object { }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
	}

	public static class GUI
	{
		public static int depth;
		public static void Label(Rect r, string text, GUIStyle style) { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect r, Texture t, Rect src, int l, int rt, int top, int bottom) { }
		public static void DrawTexture(Rect r, Texture t, Rect src, int l, int rt, int top, int bottom, Color c) { }
	}
}
