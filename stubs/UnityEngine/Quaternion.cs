// Part of the stand-in for the Unity engine: the Quaternion value type (rotations, Unity's conventions:
// left-handed, Euler angles in degrees applied Z, then X, then Y).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Quaternion also has Lerp, RotateTowards, FromToRotation, Angle, Normalize,
	/// normalized and an index operator; this stub has none of them, so code that uses them won't
	/// compile against it.
	/// </summary>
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

		public Vector3 eulerAngles
		{
			get { return ToEuler(this); }
			set { this = Euler(value); }
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 vAxis = axis.normalized;
			if (vAxis.sqrMagnitude == 0f)
				return identity;
			float fHalf = angle * Mathf.Deg2Rad * 0.5f;
			float fSin = (float)Math.Sin(fHalf);
			return new Quaternion(vAxis.x * fSin, vAxis.y * fSin, vAxis.z * fSin, (float)Math.Cos(fHalf));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		// Rotation whose forward (z) axis looks along forward, with its y axis as close to upwards as possible.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 vZ = forward.normalized;
			// A zero forward vector gives identity here with no message; Unity also returns
			// identity but logs that the look rotation viewing vector is zero.
			if (vZ.sqrMagnitude == 0f)
				return identity;
			Vector3 vX = Vector3.Cross(upwards, vZ);
			if (vX.sqrMagnitude < 1E-10f)
			{
				// up is parallel to forward: pick any perpendicular axis
				vX = Vector3.Cross(Math.Abs(vZ.y) < 0.9f ? Vector3.up : Vector3.right, vZ);
			}
			vX.Normalize();
			Vector3 vY = Vector3.Cross(vZ, vX);
			return FromAxes(vX, vY, vZ);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float fNorm = Dot(rotation, rotation);
			if (fNorm == 0f)
				return identity;
			return new Quaternion(-rotation.x / fNorm, -rotation.y / fNorm, -rotation.z / fNorm, rotation.w / fNorm);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float fDot = Dot(a, b);
			if (fDot < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				fDot = -fDot;
			}
			if (fDot > 0.9995f)
				return LerpUnclamped(a, b, t);
			float fTheta = (float)Math.Acos(fDot);
			float fSin = (float)Math.Sin(fTheta);
			float fA = (float)Math.Sin((1f - t) * fTheta) / fSin;
			float fB = (float)Math.Sin(t * fTheta) / fSin;
			return new Quaternion(a.x * fA + b.x * fB, a.y * fA + b.y * fB, a.z * fA + b.z * fB, a.w * fA + b.w * fB);
		}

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
			// v' = v + 2w(q x v) + 2 q x (q x v)
			Vector3 vQ = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 vT = 2f * Vector3.Cross(vQ, point);
			return point + rotation.w * vT + Vector3.Cross(vQ, vT);
		}

		public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 0.999999f; }
		public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

		public bool Equals(Quaternion other)
		{
			return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
		}

		public override bool Equals(object other)
		{
			return other is Quaternion && Equals((Quaternion)other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}

		private static Quaternion Normalize(Quaternion q)
		{
			float fMag = (float)Math.Sqrt(Dot(q, q));
			if (fMag < Mathf.Epsilon)
				return identity;
			return new Quaternion(q.x / fMag, q.y / fMag, q.z / fMag, q.w / fMag);
		}

		private static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			if (Dot(a, b) < 0f)
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
		}

		// Rotation from an orthonormal basis (the columns of the rotation matrix).
		internal static Quaternion FromAxes(Vector3 vX, Vector3 vY, Vector3 vZ)
		{
			float m00 = vX.x, m01 = vY.x, m02 = vZ.x;
			float m10 = vX.y, m11 = vY.y, m12 = vZ.y;
			float m20 = vX.z, m21 = vY.z, m22 = vZ.z;
			float fTrace = m00 + m11 + m22;
			Quaternion q;
			if (fTrace > 0f)
			{
				float s = (float)Math.Sqrt(fTrace + 1f) * 2f;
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
			return Normalize(q);
		}

		// Euler angles (degrees, each in 0..360) of the rotation R = Ry * Rx * Rz.
		private static Vector3 ToEuler(Quaternion q)
		{
			q = Normalize(q);
			float m00 = 1f - 2f * (q.y * q.y + q.z * q.z);
			float m02 = 2f * (q.x * q.z + q.w * q.y);
			float m10 = 2f * (q.x * q.y + q.w * q.z);
			float m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
			float m12 = 2f * (q.y * q.z - q.w * q.x);
			float m20 = 2f * (q.x * q.z - q.w * q.y);
			float m22 = 1f - 2f * (q.x * q.x + q.y * q.y);

			float fSinX = Mathf.Clamp(-m12, -1f, 1f);
			float fX = (float)Math.Asin(fSinX);
			float fY, fZ;
			if (Math.Abs(fSinX) < 0.99999f)
			{
				fY = (float)Math.Atan2(m02, m22);
				fZ = (float)Math.Atan2(m10, m11);
			}
			else
			{
				fY = (float)Math.Atan2(-m20, m00);
				fZ = 0f;
			}
			return new Vector3(WrapDegrees(fX * Mathf.Rad2Deg), WrapDegrees(fY * Mathf.Rad2Deg), WrapDegrees(fZ * Mathf.Rad2Deg));
		}

		private static float WrapDegrees(float fAngle)
		{
			fAngle %= 360f;
			if (fAngle < 0f)
				fAngle += 360f;
			if (fAngle >= 359.9999f || fAngle == 0f)
				fAngle = 0f;	// also turns -0 into 0
			return fAngle;
		}
	}
}
