// Part of the stand-in for the Unity engine: the Matrix4x4 value type (GUI.matrix, transforms).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's 4x4 float matrix: field mRC is row R, column C, and the single index runs
	/// column-major, so index 4 is m01. TRS builds a rotation from the quaternion, scales each
	/// column by s and puts pos in the last column. MultiplyPoint3x4 applies that matrix and
	/// ignores the bottom row.
	/// </summary>
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		// Column-major index, as Unity does.
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		public Matrix4x4 inverse { get { return Inverse(this); } }

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 m = new Matrix4x4();
			float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
			float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
			float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
			m.m00 = (1f - 2f * (yy + zz)) * s.x;
			m.m10 = 2f * (xy + wz) * s.x;
			m.m20 = 2f * (xz - wy) * s.x;
			m.m01 = 2f * (xy - wz) * s.y;
			m.m11 = (1f - 2f * (xx + zz)) * s.y;
			m.m21 = 2f * (yz + wx) * s.y;
			m.m02 = 2f * (xz + wy) * s.z;
			m.m12 = 2f * (yz - wx) * s.z;
			m.m22 = (1f - 2f * (xx + yy)) * s.z;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public Vector3 MultiplyPoint3x4(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z + m03,
				m10 * v.x + m11 * v.y + m12 * v.z + m13,
				m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}

		/// <summary>
		/// Compares all sixteen floats exactly, unlike Unity, whose == compares the columns with
		/// Vector4's approximate equality. A matrix holding NaN is therefore never equal to itself
		/// here.
		/// </summary>
		public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			for (int i = 0; i < 16; i++)
			{
				if (lhs[i] != rhs[i])
					return false;
			}
			return true;
		}

		public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs) { return !(lhs == rhs); }

		// General 4x4 inverse by Gauss-Jordan elimination; a singular matrix gives zero.
		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			float[,] a = new float[4, 8];
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
					a[r, c] = m[r, c];
				a[r, 4 + r] = 1f;
			}
			for (int col = 0; col < 4; col++)
			{
				int iPivot = col;
				for (int r = col + 1; r < 4; r++)
				{
					if (Math.Abs(a[r, col]) > Math.Abs(a[iPivot, col]))
						iPivot = r;
				}
				if (Math.Abs(a[iPivot, col]) < 1E-12f)
					return zero;
				if (iPivot != col)
				{
					for (int c = 0; c < 8; c++)
					{
						float t = a[col, c];
						a[col, c] = a[iPivot, c];
						a[iPivot, c] = t;
					}
				}
				float fPivot = a[col, col];
				for (int c = 0; c < 8; c++)
					a[col, c] /= fPivot;
				for (int r = 0; r < 4; r++)
				{
					if (r == col)
						continue;
					float fFactor = a[r, col];
					if (fFactor == 0f)
						continue;
					for (int c = 0; c < 8; c++)
						a[r, c] -= fFactor * a[col, c];
				}
			}
			Matrix4x4 result = new Matrix4x4();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
					result[r, c] = a[r, 4 + c];
			}
			return result;
		}

		public bool Equals(Matrix4x4 other)
		{
			return this == other;
		}

		public override bool Equals(object other)
		{
			return other is Matrix4x4 && Equals((Matrix4x4)other);
		}

		public override int GetHashCode()
		{
			int iHash = 0;
			for (int i = 0; i < 16; i++)
				iHash = iHash * 31 + this[i].GetHashCode();
			return iHash;
		}

		public override string ToString()
		{
			return string.Format("{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
