// Stand-in for Unity's colliders and physics queries: shapes taken from the transforms, tested as boxes and circles.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		// The built-in layers and the project's own layers that the game names.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Creature", "Drops" };
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name);
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		protected virtual Vector3 Size => Vector3.one;
		protected virtual Vector3 Center => Vector3.zero;
		public Bounds bounds
		{
			// Rotation is ignored: the box is the scaled local size around the moved center,
			// whereas Unity's bounds encloses the rotated collider.
			get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(Center), Vector3.Scale(Size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)))); }
		}
		internal bool Active(int mask) => enabled && gameObject.activeInHierarchy && (mask & (1 << gameObject.layer)) != 0;
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = default;
			// The ray is tested against the axis-aligned bounds box, not the collider's own shape
			// as in Unity, so a rotated box is hit as if unrotated.
			if (!enabled || !bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
			hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		protected override Vector3 Size => size;
		protected override Vector3 Center => center;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, maxDistance, layerMask);
		// The nearest collider on the mask that the ray meets within maxDistance.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hit = default;
			bool found = false;
			foreach (var c in Object.FindObjectsOfType<Collider>())
				if (c.Active(layerMask) && c.Raycast(ray, out var h, maxDistance) && (!found || h.distance < hit.distance)) { hit = h; found = true; }
			return found;
		}
	}

	// A 2D collider's world shape: a circle (r >= 0) or an axis-aligned box of half size h.
	internal struct Shape2D
	{
		public Vector2 c, h;
		public float r;
		public bool Touches(Shape2D o)
		{
			if (r >= 0 && o.r >= 0) return (c - o.c).sqrMagnitude <= (r + o.r) * (r + o.r);
			if (r >= 0 || o.r >= 0)
			{
				Shape2D circle = r >= 0 ? this : o, box = r >= 0 ? o : this;
				var q = new Vector2(Mathf.Clamp(circle.c.x, box.c.x - box.h.x, box.c.x + box.h.x), Mathf.Clamp(circle.c.y, box.c.y - box.h.y, box.c.y + box.h.y));
				return (q - circle.c).sqrMagnitude <= circle.r * circle.r;
			}
			return Math.Abs(c.x - o.c.x) <= h.x + o.h.x && Math.Abs(c.y - o.c.y) <= h.y + o.h.y;
		}
	}

	public abstract class Collider2D : Behaviour
	{
		// Every 2D collider made, so the physics queries need not search the scene.
		internal static readonly List<Collider2D> made = new List<Collider2D>();
		protected Collider2D() { made.Add(this); }

		public bool isTrigger;
		public Vector2 offset;
		internal Vector2 Scale { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }
		/// <summary>
		/// The box stays axis-aligned whatever the rotation, unlike Unity's BoxCollider2D, which
		/// turns with its transform.
		/// </summary>
		internal virtual Shape2D Shape { get { var s = Scale; return new Shape2D { c = transform.TransformPoint(offset), h = new Vector2(Size.x * s.x, Size.y * s.y) / 2, r = -1 }; } }
		protected virtual Vector2 Size => Vector2.one;
		internal bool Active(int mask) => enabled && gameObject.activeInHierarchy && (mask & (1 << gameObject.layer)) != 0;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		protected override Vector2 Size => size;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Shape2D Shape { get { var s = Scale; return new Shape2D { c = transform.TransformPoint(offset), r = radius * Math.Max(s.x, s.y) }; } }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
		static readonly Dictionary<(Type, string), MethodInfo> handlers = new Dictionary<(Type, string), MethodInfo>();

		// Active colliders on the mask whose z lies in the depth range and whose shape touches the given one.
		static List<Collider2D> Find(Shape2D? touching, int mask, float minDepth, float maxDepth)
		{
			var list = new List<Collider2D>();
			Collider2D.made.RemoveAll(c => c.destroyed);
			foreach (var c in Collider2D.made)
			{
				float z = c.transform.position.z;
				if (c.Active(mask) && z >= minDepth && z <= maxDepth && (touching == null || c.Shape.Touches(touching.Value))) list.Add(c);
			}
			return list;
		}

		static int Fill(List<Collider2D> found, Collider2D[] results)
		{
			int n = Math.Min(found.Count, results.Length);
			found.CopyTo(0, results, 0, n);
			return n;
		}

		static Shape2D Circle(Vector2 c, float r) => new Shape2D { c = c, r = r };

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			var l = Find(Circle(point, 0), layerMask, minDepth, maxDepth);
			return l.Count > 0 ? l[0] : null;
		}

		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> Fill(Find(Circle(point, 0), layerMask, minDepth, maxDepth), results);

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> Find(Circle(point, radius), layerMask, minDepth, maxDepth).ToArray();

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> Fill(Find(Circle(point, radius), layerMask, minDepth, maxDepth), results);

		// One physics step: sends OnTriggerEnter2D, OnTriggerStay2D and OnTriggerExit2D for touching pairs with a trigger
		// to both objects, as Unity does. The engine's frame loop calls it after FixedUpdate.
		public static void Simulate(float step)
		{
			var all = Find(null, -1, float.NegativeInfinity, float.PositiveInfinity);
			var shapes = all.ConvertAll(c => c.Shape);
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Count; i++)
				if (all[i].isTrigger)
					for (int j = 0; j < all.Count; j++)
					{
						Collider2D a = all[i], b = all[j];
						if ((j > i || !b.isTrigger) && a.gameObject != b.gameObject && shapes[i].Touches(shapes[j])) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
					}
			var before = contacts;
			contacts = now;
			foreach (var p in now) Send(p, before.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			foreach (var p in before)
				if (!now.Contains(p)) Send(p, "OnTriggerExit2D");
		}

		static void Send((Collider2D a, Collider2D b) p, string message)
		{
			Send(p.a, p.b, message);
			Send(p.b, p.a, message);
		}

		static void Send(Collider2D to, Collider2D other, string message)
		{
			if (to == null || other == null) return;
			foreach (var mb in to.GetComponents<MonoBehaviour>())
			{
				if (mb == null) continue;
				var key = (mb.GetType(), message);
				if (!handlers.TryGetValue(key, out var m))
				{
					for (var t = key.Item1; m == null && t != null; t = t.BaseType)
						m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(Collider2D) }, null);
					handlers[key] = m;
				}
				try { m?.Invoke(mb, new object[] { other }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}
	}
}
