// Stand-in for Unity's Camera, Screen and the small device types: view maths on a phone-sized screen, nothing drawn.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The game is 2D: an orthographic camera, a pixel to a world unit unless the scene says otherwise.
		public float orthographicSize = Screen.height / 2f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;
		float? aspectSet;

		public static Camera main
		{
			get
			{
				// With no active camera tagged MainCamera, this returns the first active camera;
				// Unity returns null.
				Camera first = null;
				foreach (var c in FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public int pixelWidth => (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
		public int pixelHeight => (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);
		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);
		public float aspect { get => aspectSet ?? (float)pixelWidth / pixelHeight; set => aspectSet = value; }
		/// <summary>
		/// Only a target texture is filled with the background colour here; Unity renders the scene
		/// into it, or to the screen.
		/// </summary>
		public void Render() { if (targetTexture != null) targetTexture.Fill(backgroundColor); }

		Vector2 Half => new Vector2(orthographicSize * aspect, orthographicSize);

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 h = Half;
			return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * h.x, (v.y * 2 - 1) * h.y, v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 h = Half;
			return new Vector3((l.x / h.x + 1) / 2, (l.y / h.y + 1) / 2, l.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

		public Ray ScreenPointToRay(Vector3 s)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.rotation * Vector3.forward);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values here; Unity reports the running display's size and density.
		/// </summary>
		public static int width => 1080;
		public static int height => 1920;
		public static float dpi => 420f;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1, SystemSetting = -2;
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class GUI
	{
		public static void Label(Rect position, string text) { }
	}
}
