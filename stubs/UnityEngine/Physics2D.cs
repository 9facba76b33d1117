// Stand-in for UnityEngine's 2D colliders, Rigidbody2D and LayerMask (engine not available here): values are kept,
// nothing is simulated; overlapping box and circle triggers get OnTriggerEnter2D/Stay2D/Exit2D each fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public partial class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Collider2D()
		{
			TriggerRule.Hook();
		}

		// World-space box from the transform's position and lossy scale plus the offset and the shape's size.
		public Bounds bounds
		{
			get
			{
				Vector3 p = transform.position;
				Vector3 s = transform.lossyScale;
				Vector2 half = HalfSize(new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y)));
				return new Bounds(new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z), new Vector3(half.x * 2f, half.y * 2f, 0f));
			}
		}

		internal virtual Vector2 HalfSize(Vector2 scale)
		{
			return Vector2.zero;
		}

		// The body the collider belongs to: on its object or a parent, as Unity attaches colliders.
		internal Rigidbody2D Body
		{
			get { return GetComponentInParent<Rigidbody2D>(); }
		}
	}

	public partial class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Vector2 HalfSize(Vector2 scale)
		{
			return new Vector2(size.x * scale.x, size.y * scale.y) * 0.5f;
		}
	}

	public partial class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			}
		}

		internal override Vector2 HalfSize(Vector2 scale)
		{
			float r = WorldRadius;
			return new Vector2(r, r);
		}
	}

	// Kept for the sprite library's mesh colliders; not part of the trigger rule.
	public partial class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
	}

	public partial class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1f;
		public bool isKinematic;

		// Nothing is simulated, so a force changes nothing.
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
		}

		// Puts the body at the position at once (Unity does it at the next physics step).
		public void MovePosition(Vector2 position)
		{
			transform.position = new Vector3(position.x, position.y, transform.position.z);
		}
	}

	public struct LayerMask
	{
		public int value;

		// The engine's built-in layers and the project's own layers that the game names.
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "Invisible", 8 }, { "StoryBook", 9 },
		};

		public static int NameToLayer(string layerName)
		{
			return layers.TryGetValue(layerName, out int layer) ? layer : -1;
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int intVal)
		{
			return new LayerMask { value = intVal };
		}
	}

	// The trigger rule, run at each fixed step: enabled, active box/circle colliders that overlap, one of them a
	// trigger and one side with a body, get Enter once, Stay while they overlap, Exit when apart, disabled or gone.
	static class TriggerRule
	{
		static bool hooked;
		static readonly List<Collider2D[]> touching = new List<Collider2D[]>();

		internal static void Hook()
		{
			if (hooked)
				return;
			hooked = true;
			EngineHost.OnFixedStep += Step;
			EngineHost.OnReset += touching.Clear;
		}

		static void Step()
		{
			List<Collider2D> live = new List<Collider2D>();
			foreach (GameObject go in GameObject.AllLive())
				foreach (Component c in go.components)
					if ((c is BoxCollider2D || c is CircleCollider2D) && ((Collider2D)c).isActiveAndEnabled && !c.destroyed)
						live.Add((Collider2D)c);
			List<Collider2D[]> now = new List<Collider2D[]>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
					if (Qualifies(live[i], live[j]))
						now.Add(live[i].GetInstanceID() < live[j].GetInstanceID() ? new[] { live[i], live[j] } : new[] { live[j], live[i] });
			foreach (Collider2D[] pair in touching.ToArray())
				if (IndexOf(now, pair) < 0)
				{
					touching.Remove(pair);
					Message(pair, "OnTriggerExit2D");
				}
			foreach (Collider2D[] pair in now)
			{
				if (IndexOf(touching, pair) < 0)
				{
					touching.Add(pair);
					Message(pair, "OnTriggerEnter2D");
				}
				else
					Message(pair, "OnTriggerStay2D");
			}
		}

		static int IndexOf(List<Collider2D[]> pairs, Collider2D[] pair)
		{
			return pairs.FindIndex(p => ReferenceEquals(p[0], pair[0]) && ReferenceEquals(p[1], pair[1]));
		}

		static bool Qualifies(Collider2D a, Collider2D b)
		{
			if (!a.isTrigger && !b.isTrigger)
				return false;
			Rigidbody2D bodyA = a.Body, bodyB = b.Body;
			if (bodyA == null && bodyB == null || bodyA == bodyB)
				return false;
			return Overlap(a, b);
		}

		static bool Overlap(Collider2D a, Collider2D b)
		{
			if (a is CircleCollider2D ca && b is CircleCollider2D cb)
			{
				float r = ca.WorldRadius + cb.WorldRadius;
				return ((Vector2)ca.bounds.center - (Vector2)cb.bounds.center).sqrMagnitude <= r * r;
			}
			if (a is CircleCollider2D circle)
				return CircleBox(circle, b.bounds);
			if (b is CircleCollider2D circle2)
				return CircleBox(circle2, a.bounds);
			Bounds boxA = a.bounds, boxB = b.bounds;
			return boxA.min.x <= boxB.max.x && boxB.min.x <= boxA.max.x && boxA.min.y <= boxB.max.y && boxB.min.y <= boxA.max.y;
		}

		static bool CircleBox(CircleCollider2D circle, Bounds box)
		{
			Vector3 c = circle.bounds.center;
			Vector2 nearest = new Vector2(Mathf.Clamp(c.x, box.min.x, box.max.x), Mathf.Clamp(c.y, box.min.y, box.max.y));
			float r = circle.WorldRadius;
			return (nearest - (Vector2)c).sqrMagnitude <= r * r;
		}

		// Each MonoBehaviour on each side gets the message with the other side's collider (disabled scripts too, as in Unity).
		static void Message(Collider2D[] pair, string message)
		{
			Send(pair[0], pair[1], message);
			Send(pair[1], pair[0], message);
		}

		static void Send(Collider2D self, Collider2D other, string message)
		{
			GameObject go = self.gameObjectValue;
			if (go == null || go.destroyed)
				return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					EngineHost.Send(c, message, other);
		}
	}
}
