// Stand-in for Unity's physics: colliders are axis-aligned world boxes, rigidbodies integrate
// velocity and gravity, overlaps send the trigger and collision messages (not between layers set to
// ignore each other), raycasts test the boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionZ = 8,
		FreezeRotationY = 32
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		/// <summary>
		/// Stored only; bodies never rotate in this stub, whereas Unity uses the center of mass
		/// when forces turn a body.
		/// </summary>
		public Vector3 centerOfMass;
		public RigidbodyConstraints constraints;
		internal Vector3 pendingForce;
		internal Vector3 pendingVelocityChange;
		internal Vector3 stepStart;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: pendingForce += force / mass; break;
				case ForceMode.Acceleration: pendingForce += force; break;
				case ForceMode.Impulse: pendingVelocityChange += force / mass; break;
				case ForceMode.VelocityChange: pendingVelocityChange += force; break;
			}
		}

		public void AddForce(float x, float y, float z)
		{
			AddForce(new Vector3(x, y, z), ForceMode.Force);
		}

		public void AddForce(float x, float y, float z, ForceMode mode)
		{
			AddForce(new Vector3(x, y, z), mode);
		}

		internal bool Frozen(int axis)
		{
			return (constraints & (RigidbodyConstraints)(2 << axis)) != 0;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal Box lastBox;
		internal int lastBoxStep = -1;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null)
					{
						return rb;
					}
				}
				return null;
			}
		}

		// The collider's shape in its own space: a center and half extents.
		internal virtual void LocalBox(out Vector3 center, out Vector3 half)
		{
			center = Vector3.zero;
			half = Vector3.one * 0.5f;
		}

		internal Box WorldBox()
		{
			Vector3 c, h;
			LocalBox(out c, out h);
			Transform t = transform;
			Vector3 wc = t.TransformPoint(c);
			Vector3 ax = t.TransformPoint(c + new Vector3(h.x, 0f, 0f)) - wc;
			Vector3 ay = t.TransformPoint(c + new Vector3(0f, h.y, 0f)) - wc;
			Vector3 az = t.TransformPoint(c + new Vector3(0f, 0f, h.z)) - wc;
			Vector3 e = new Vector3(
				Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
				Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
				Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			return new Box(wc - e, wc + e);
		}

		internal bool Counts
		{
			get { return enabled && !destroyed && gameObject.activeInHierarchy; }
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			half = size * 0.5f;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			float along = Mathf.Max(height * 0.5f, radius);
			half = new Vector3(direction == 0 ? along : radius, direction == 1 ? along : radius, direction == 2 ? along : radius);
		}
	}

	/// <summary>
	/// Only reports whether the ground is within reach here; Unity's WheelCollider also simulates
	/// suspension, tire friction and motor and brake torque.
	/// </summary>
	public class WheelCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float suspensionDistance = 0.3f;
		internal bool grounded;

		// As of the last physics step.
		public bool isGrounded
		{
			get { return Counts && grounded; }
		}

		// Whether the ground is within the wheel's reach now.
		internal bool Touching
		{
			get
			{
				if (!Counts)
				{
					return false;
				}
				Rigidbody own = attachedRigidbody;
				Vector3 origin = transform.TransformPoint(center);
				Vector3 down = -transform.up;
				float reach = suspensionDistance + radius + Physics.ContactOffset;
				foreach (Collider c in Object.AllLive<Collider>())
				{
					if (c is WheelCollider || c.isTrigger || !c.Counts || (own != null && c.attachedRigidbody == own))
					{
						continue;
					}
					Box box = c.WorldBox();
					if (box.Contains(origin))
					{
						return true;
					}
					float d;
					Vector3 n;
					if (box.Ray(origin, down, out d, out n) && d <= reach)
					{
						return true;
					}
				}
				return false;
			}
		}
	}

	/// <summary>
	/// Carries only the other collider's game object here; Unity's Collision also gives contact
	/// points, relative velocity, impulse and the other collider.
	/// </summary>
	public class Collision
	{
		readonly Collider other;

		internal Collision(Collider other)
		{
			this.other = other;
		}

		public GameObject gameObject
		{
			get { return other.gameObject; }
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
	}

	public struct LayerMask
	{
		/// <summary>
		/// Layer names are a fixed table here, unlike Unity, which reads them from the project's
		/// tag and layer settings.
		/// </summary>
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "Player";
			names[9] = "Platform";
			names[10] = "PlatformJump";
			names[11] = "Floor";
			names[12] = "HiddenPlatform";
			names[13] = "Coin";
			names[14] = "CoinMagnet";
			names[15] = "Obstacle";
			names[16] = "ObstacleAnimated";
			names[17] = "AnimalZone";
		}

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(names, layerName);
		}
	}

	internal struct Box
	{
		internal Vector3 min;
		internal Vector3 max;

		internal Box(Vector3 min, Vector3 max)
		{
			this.min = min;
			this.max = max;
		}

		internal static float Axis(Vector3 v, int i)
		{
			return i == 0 ? v.x : (i == 1 ? v.y : v.z);
		}

		internal float Overlap(Box o, int i)
		{
			return Mathf.Min(Axis(max, i), Axis(o.max, i)) - Mathf.Max(Axis(min, i), Axis(o.min, i));
		}

		internal bool Overlaps(Box o, float slop)
		{
			return Overlap(o, 0) > -slop && Overlap(o, 1) > -slop && Overlap(o, 2) > -slop;
		}

		internal Box Moved(Vector3 by)
		{
			return new Box(min + by, max + by);
		}

		internal bool Contains(Vector3 p)
		{
			return p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
		}

		// The entry distance and face normal of a ray starting outside the box.
		internal bool Ray(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			float tmin = float.NegativeInfinity;
			float tmax = float.PositiveInfinity;
			int entryAxis = -1;
			float entrySign = 0f;
			distance = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float o = Axis(origin, i);
				float d = Axis(dir, i);
				float lo = Axis(min, i);
				float hi = Axis(max, i);
				if (Mathf.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi)
					{
						return false;
					}
					continue;
				}
				float t1 = (lo - o) / d;
				float t2 = (hi - o) / d;
				float sign = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					sign = 1f;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					entryAxis = i;
					entrySign = sign;
				}
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax)
				{
					return false;
				}
			}
			if (entryAxis < 0 || tmin < 0f)
			{
				return false;
			}
			distance = tmin;
			normal = new Vector3(entryAxis == 0 ? entrySign : 0f, entryAxis == 1 ? entrySign : 0f, entryAxis == 2 ? entrySign : 0f);
			return true;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		internal const float ContactOffset = 0.01f;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		class Contact
		{
			internal Collider a;
			internal Collider b;
			internal bool trigger;
		}

		class Entry
		{
			internal Collider collider;
			internal Rigidbody body;
			internal Box box;
		}

		static readonly Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
		static readonly int[] ignoredLayers = new int[32];
		static int stepIndex;

		/// <summary>
		/// Takes no third argument, so a pair once ignored stays ignored, unlike Unity, where
		/// passing false as the optional ignore flag restores collisions.
		/// </summary>
		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			ignoredLayers[layer1] |= 1 << layer2;
			ignoredLayers[layer2] |= 1 << layer1;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			if (direction.sqrMagnitude == 0f)
			{
				return false;
			}
			Vector3 dir = direction.normalized;
			bool found = false;
			float best = maxDistance;
			foreach (Collider c in Object.AllLive<Collider>())
			{
				if (c is WheelCollider || !c.Counts || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				float d;
				Vector3 n;
				if (c.WorldBox().Ray(origin, dir, out d, out n) && d <= best)
				{
					best = d;
					found = true;
					hitInfo = new RaycastHit { point = origin + dir * d, normal = n, distance = d, collider = c };
				}
			}
			return found;
		}

		internal static void Step(float dt)
		{
			stepIndex++;
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Rigidbody rb in Object.AllLive<Rigidbody>())
			{
				if (!rb.gameObject.activeInHierarchy)
				{
					continue;
				}
				if (rb.isKinematic)
				{
					rb.pendingForce = Vector3.zero;
					rb.pendingVelocityChange = Vector3.zero;
					continue;
				}
				bodies.Add(rb);
				Vector3 v = rb.velocity + rb.pendingForce * dt + rb.pendingVelocityChange;
				if (rb.useGravity)
				{
					v += gravity * dt;
				}
				rb.pendingForce = Vector3.zero;
				rb.pendingVelocityChange = Vector3.zero;
				v = new Vector3(rb.Frozen(0) ? 0f : v.x, rb.Frozen(1) ? 0f : v.y, rb.Frozen(2) ? 0f : v.z);
				rb.velocity = v;
				rb.stepStart = rb.transform.position;
				rb.transform.position += v * dt;
			}

			List<Entry> entries = Gather();
			foreach (Rigidbody rb in bodies)
			{
				Resolve(rb, entries);
			}
			entries = Gather();
			Detect(entries);
			foreach (Entry e in entries)
			{
				e.collider.lastBox = e.box;
				e.collider.lastBoxStep = stepIndex;
			}
			foreach (WheelCollider wheel in Object.AllLive<WheelCollider>())
			{
				wheel.grounded = wheel.Touching;
			}
		}

		static List<Entry> Gather()
		{
			List<Entry> entries = new List<Entry>();
			foreach (Collider c in Object.AllLive<Collider>())
			{
				if (c is WheelCollider || !c.Counts)
				{
					continue;
				}
				Rigidbody rb = c.attachedRigidbody;
				if (rb != null && !rb.gameObject.activeInHierarchy)
				{
					rb = null;
				}
				entries.Add(new Entry { collider = c, body = rb, box = c.WorldBox() });
			}
			return entries;
		}

		// Pushes a moving body out of the solid colliders it sinks into, along the axis it came in by
		// (else the smallest overlap), and stops its velocity into them. A body that touched a collider
		// at the start of the step stays on that side of it, however far it moved.
		static void Resolve(Rigidbody rb, List<Entry> entries)
		{
			foreach (Entry mine in entries)
			{
				if (mine.body != rb || mine.collider.isTrigger)
				{
					continue;
				}
				foreach (Entry other in entries)
				{
					if (other.body == rb || other.collider.isTrigger || Ignored(mine.collider, other.collider))
					{
						continue;
					}
					Box a = mine.collider.WorldBox();
					Box b = other.box;
					int axis;
					float sign;
					float amount;
					bool touched = TouchedAtStart(rb, other, a, b, out axis, out sign, out amount);
					if (!touched && !a.Overlaps(b, 0f))
					{
						continue;
					}
					bool hadPrev = mine.collider.lastBoxStep == stepIndex - 1 && other.collider.lastBoxStep == stepIndex - 1;
					bool axisCameIn = false;
					for (int i = 0; i < 3 && !touched; i++)
					{
						if (rb.Frozen(i))
						{
							continue;
						}
						bool cameIn = hadPrev && mine.collider.lastBox.Overlap(other.collider.lastBox, i) <= 1e-3f;
						if (axis < 0 || (cameIn && !axisCameIn) || (cameIn == axisCameIn && a.Overlap(b, i) < a.Overlap(b, axis)))
						{
							axis = i;
							axisCameIn = cameIn;
						}
					}
					if (axis < 0)
					{
						continue;
					}
					if (!touched)
					{
						amount = a.Overlap(b, axis);
						sign = Box.Axis(a.min + a.max, axis) >= Box.Axis(b.min + b.max, axis) ? 1f : -1f;
					}
					if (amount <= 0f)
					{
						continue;
					}
					bool otherMoves = other.body != null && !other.body.isKinematic && !other.body.Frozen(axis);
					if (otherMoves)
					{
						amount *= 0.5f;
						Push(other.body, axis, -sign * amount);
					}
					Push(rb, axis, sign * amount);
				}
			}
		}

		// Whether the body's collider touched the other at the start of the step, not sunk into it (as
		// a collider moved into the body before the step leaves it, which the axis it came in by
		// resolves); if so, the axis of their contact, the side it touched from and how far it must go
		// back to that side now (0 when the two no longer meet across that axis).
		static bool TouchedAtStart(Rigidbody rb, Entry other, Box a, Box b, out int axis, out float sign, out float amount)
		{
			axis = -1;
			sign = 0f;
			amount = 0f;
			Box a0 = a.Moved(rb.stepStart - rb.transform.position);
			Box b0 = Moving(other.body) ? other.collider.WorldBox().Moved(other.body.stepStart - other.body.transform.position) : b;
			if (!a0.Overlaps(b0, ContactOffset))
			{
				return false;
			}
			for (int i = 0; i < 3; i++)
			{
				if (!rb.Frozen(i) && (axis < 0 || a0.Overlap(b0, i) < a0.Overlap(b0, axis)))
				{
					axis = i;
				}
			}
			if (axis < 0 || a0.Overlap(b0, axis) > ContactOffset)
			{
				axis = -1;
				return false;
			}
			for (int i = 0; i < 3; i++)
			{
				if (i != axis && a.Overlap(b, i) <= 0f)
				{
					return true;
				}
			}
			sign = Box.Axis(a0.min + a0.max, axis) >= Box.Axis(b0.min + b0.max, axis) ? 1f : -1f;
			amount = sign > 0f ? Box.Axis(b.max, axis) - Box.Axis(a.min, axis) : Box.Axis(a.max, axis) - Box.Axis(b.min, axis);
			return true;
		}

		static void Push(Rigidbody rb, int axis, float amount)
		{
			Vector3 delta = new Vector3(axis == 0 ? amount : 0f, axis == 1 ? amount : 0f, axis == 2 ? amount : 0f);
			rb.transform.position += delta;
			Vector3 v = rb.velocity;
			float along = Box.Axis(v, axis);
			if (along * amount < 0f)
			{
				rb.velocity = new Vector3(axis == 0 ? 0f : v.x, axis == 1 ? 0f : v.y, axis == 2 ? 0f : v.z);
			}
		}

		static void Detect(List<Entry> entries)
		{
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 hi = -lo;
			foreach (Entry e in entries)
			{
				lo = new Vector3(Mathf.Min(lo.x, e.box.min.x), Mathf.Min(lo.y, e.box.min.y), Mathf.Min(lo.z, e.box.min.z));
				hi = new Vector3(Mathf.Max(hi.x, e.box.max.x), Mathf.Max(hi.y, e.box.max.y), Mathf.Max(hi.z, e.box.max.z));
			}
			Vector3 spread = hi - lo;
			int axis = spread.x >= spread.y && spread.x >= spread.z ? 0 : (spread.y >= spread.z ? 1 : 2);
			entries.Sort((p, q) => Box.Axis(p.box.min, axis).CompareTo(Box.Axis(q.box.min, axis)));

			HashSet<long> touching = new HashSet<long>();
			List<Contact> entered = new List<Contact>();
			for (int i = 0; i < entries.Count; i++)
			{
				Entry p = entries[i];
				float end = Box.Axis(p.box.max, axis) + ContactOffset;
				for (int j = i + 1; j < entries.Count && Box.Axis(entries[j].box.min, axis) <= end; j++)
				{
					Entry q = entries[j];
					if ((p.body == null && q.body == null) || p.body == q.body || Ignored(p.collider, q.collider))
					{
						continue;
					}
					bool trigger = p.collider.isTrigger || q.collider.isTrigger;
					if (!trigger && !Moving(p.body) && !Moving(q.body))
					{
						continue;
					}
					if (!p.box.Overlaps(q.box, trigger ? 0f : ContactOffset))
					{
						continue;
					}
					long key = Key(p.collider, q.collider);
					touching.Add(key);
					Contact known;
					if (contacts.TryGetValue(key, out known))
					{
						if (known.trigger == trigger)
						{
							continue;
						}
						contacts.Remove(key);
						Send(known, false);
					}
					Contact c = new Contact { a = p.collider, b = q.collider, trigger = trigger };
					contacts[key] = c;
					entered.Add(c);
				}
			}

			List<long> gone = new List<long>();
			foreach (KeyValuePair<long, Contact> pair in contacts)
			{
				if (!touching.Contains(pair.Key))
				{
					gone.Add(pair.Key);
				}
			}
			foreach (long key in gone)
			{
				Contact c = contacts[key];
				contacts.Remove(key);
				// A collider that was disabled, deactivated or destroyed leaves without a message.
				if (c.a.Counts && c.b.Counts)
				{
					Send(c, false);
				}
			}
			foreach (Contact c in entered)
			{
				Send(c, true);
			}
		}

		static bool Ignored(Collider a, Collider b)
		{
			return (ignoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0;
		}

		static bool Moving(Rigidbody rb)
		{
			return rb != null && !rb.isKinematic;
		}

		static long Key(Collider a, Collider b)
		{
			long x = a.GetInstanceID();
			long y = b.GetInstanceID();
			return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
		}

		/// <summary>
		/// Only enter and exit messages exist here; Unity also sends OnTriggerStay and
		/// OnCollisionStay on every physics step while a contact lasts.
		/// </summary>
		static void Send(Contact c, bool enter)
		{
			if (c.trigger)
			{
				string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
				SendTrigger(c.a, c.b, message);
				SendTrigger(c.b, c.a, message);
			}
			else
			{
				string message = enter ? "OnCollisionEnter" : "OnCollisionExit";
				SendCollision(c.a, c.b, message);
				SendCollision(c.b, c.a, message);
			}
		}

		static void SendTrigger(Collider self, Collider other, string message)
		{
			if (self.destroyed || other.destroyed)
			{
				return;
			}
			self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject)
			{
				rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			}
		}

		static void SendCollision(Collider self, Collider other, string message)
		{
			if (self.destroyed || other.destroyed)
			{
				return;
			}
			Rigidbody rb = self.attachedRigidbody;
			GameObject target = rb != null ? rb.gameObject : self.gameObject;
			target.SendMessage(message, new Collision(other), SendMessageOptions.DontRequireReceiver);
		}
	}
}
