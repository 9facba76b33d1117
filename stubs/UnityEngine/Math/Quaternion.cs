// Stand-in for UnityEngine's Quaternion (engine not available here).
using System;
using System.Globalization;

namespace UnityEngine
{
	// Rotations as Unity uses them: left-handed axes, angles in degrees, Euler order Z then X then Y.
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float m = axis.magnitude;
			if (m < 1e-6f)
				return identity;
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half) / m;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		// Rotates by z about the z axis, then x about the x axis, then y about the y axis.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		// Degrees, each in 0..360.
		public Vector3 eulerAngles
		{
			get
			{
				Quaternion q = Normalized(this);
				double x = q.x, y = q.y, z = q.z, w = q.w;
				double m00 = 1 - 2 * (y * y + z * z), m01 = 2 * (x * y - w * z), m02 = 2 * (x * z + w * y);
				double m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z), m12 = 2 * (y * z - w * x);
				double m22 = 1 - 2 * (x * x + y * y);
				// The matrix is Ry * Rx * Rz: m12 = -sin(x), and (m10, m11) = cos(x) * (sin(z), cos(z)).
				double cx = Math.Sqrt(m10 * m10 + m11 * m11);
				double ex = Math.Atan2(-m12, cx), ey, ez;
				if (cx > 1e-6)
				{
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					// Looking straight up or down: y and z turn about the same axis; put it all on y.
					ey = m12 < 0 ? Math.Atan2(m01, m00) : Math.Atan2(-m01, m00);
					ez = 0;
				}
				return new Vector3(Wrap360(ex), Wrap360(ey), Wrap360(ez));
			}
		}

		static float Wrap360(double radians)
		{
			float d = (float)(radians * (180.0 / Math.PI)) % 360f;
			if (d < 0f)
				d += 360f;
			if (d >= 360f || d == 0f)
				d = 0f;
			return d;
		}

		static Quaternion Normalized(Quaternion q)
		{
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (m < 1e-6f)
				return identity;
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		}

		// Rotation whose forward (z) axis points along forward and whose up (y) axis is as close to upwards as possible.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude == 0f)
				return identity;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1e-10f)
			{
				// Up is parallel to forward: turn the plain forward axis onto f by the shortest way.
				Vector3 axis = Vector3.Cross(Vector3.forward, f);
				if (axis.sqrMagnitude < 1e-10f)
					return f.z > 0f ? identity : AngleAxis(180f, Vector3.up);
				float angle = (float)Math.Acos(Mathf.Clamp(f.z, -1f, 1f)) * Mathf.Rad2Deg;
				return AngleAxis(angle, axis);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromAxes(r, u, f);
		}

		// The rotation whose matrix has columns r, u, f.
		static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f)
		{
			float m00 = r.x, m10 = r.y, m20 = r.z;
			float m01 = u.x, m11 = u.y, m21 = u.z;
			float m02 = f.x, m12 = f.y, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalized(q);
		}

		// Applies rhs first, then lhs.
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			Vector3 q = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 t = 2f * Vector3.Cross(q, point);
			return point + rotation.w * t + Vector3.Cross(q, t);
		}

		static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		// Unity treats two rotations as equal when their dot product is within about 1e-6 of 1.
		public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 0.999999f; }
		public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

		public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
		public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
		}
	}
}
