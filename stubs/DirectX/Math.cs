// Stands in for Managed DirectX 1.1 (assembly Microsoft.DirectX): the vector, matrix and quaternion
// math of the renderer. The renderer itself is not rebuilt here and draws nothing; this math is
// real. Direct3D conventions: row vectors (v * M), left-handed rotations, translation in M41..M43.
using System;

namespace Microsoft.DirectX
{
	/// <summary>
	/// Holds vectors, a 4×4 matrix and a quaternion, built by hand to match the Direct3D math.
	/// Matrix products compose left to right: a point passed through Vector3.TransformCoordinate
	/// with Scaling * RotationY * Translation is scaled first, then rotated, then moved.
	/// TransformCoordinate then divides by w, which stays 1 for these builders.
	/// Quaternion.RotationYawPitchRoll builds the same turn from half angles; for example, a yaw of
	/// π gives (0, 1, 0, 0).
	/// </summary>
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float valueX, float valueY)
		{
			X = valueX;
			Y = valueY;
		}

		public static Vector2 Empty { get { return new Vector2(); } }
	}

	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float valueX, float valueY, float valueZ)
		{
			X = valueX;
			Y = valueY;
			Z = valueZ;
		}

		public static Vector3 Empty { get { return new Vector3(); } }

		public static Vector3 operator -(Vector3 left, Vector3 right) { return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z); }
		public static bool operator ==(Vector3 left, Vector3 right) { return left.X == right.X && left.Y == right.Y && left.Z == right.Z; }
		public static bool operator !=(Vector3 left, Vector3 right) { return !(left == right); }

		public override bool Equals(object compare) { return compare is Vector3 && this == (Vector3)compare; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }

		public static float LengthSq(Vector3 source) { return source.X * source.X + source.Y * source.Y + source.Z * source.Z; }

		/// <summary>Transforms the point (x, y, z, 1) by the matrix and divides by the resulting w.</summary>
		public static Vector3 TransformCoordinate(Vector3 source, Matrix sourceMatrix)
		{
			Matrix m = sourceMatrix;
			float x = source.X * m.M11 + source.Y * m.M21 + source.Z * m.M31 + m.M41;
			float y = source.X * m.M12 + source.Y * m.M22 + source.Z * m.M32 + m.M42;
			float z = source.X * m.M13 + source.Y * m.M23 + source.Z * m.M33 + m.M43;
			float w = source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + m.M44;
			return new Vector3(x / w, y / w, z / w);
		}
	}

	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static Matrix Identity
		{
			get
			{
				Matrix m = new Matrix();
				m.M11 = m.M22 = m.M33 = m.M44 = 1f;
				return m;
			}
		}

		public static Matrix Multiply(Matrix left, Matrix right)
		{
			Matrix r;
			r.M11 = left.M11 * right.M11 + left.M12 * right.M21 + left.M13 * right.M31 + left.M14 * right.M41;
			r.M12 = left.M11 * right.M12 + left.M12 * right.M22 + left.M13 * right.M32 + left.M14 * right.M42;
			r.M13 = left.M11 * right.M13 + left.M12 * right.M23 + left.M13 * right.M33 + left.M14 * right.M43;
			r.M14 = left.M11 * right.M14 + left.M12 * right.M24 + left.M13 * right.M34 + left.M14 * right.M44;
			r.M21 = left.M21 * right.M11 + left.M22 * right.M21 + left.M23 * right.M31 + left.M24 * right.M41;
			r.M22 = left.M21 * right.M12 + left.M22 * right.M22 + left.M23 * right.M32 + left.M24 * right.M42;
			r.M23 = left.M21 * right.M13 + left.M22 * right.M23 + left.M23 * right.M33 + left.M24 * right.M43;
			r.M24 = left.M21 * right.M14 + left.M22 * right.M24 + left.M23 * right.M34 + left.M24 * right.M44;
			r.M31 = left.M31 * right.M11 + left.M32 * right.M21 + left.M33 * right.M31 + left.M34 * right.M41;
			r.M32 = left.M31 * right.M12 + left.M32 * right.M22 + left.M33 * right.M32 + left.M34 * right.M42;
			r.M33 = left.M31 * right.M13 + left.M32 * right.M23 + left.M33 * right.M33 + left.M34 * right.M43;
			r.M34 = left.M31 * right.M14 + left.M32 * right.M24 + left.M33 * right.M34 + left.M34 * right.M44;
			r.M41 = left.M41 * right.M11 + left.M42 * right.M21 + left.M43 * right.M31 + left.M44 * right.M41;
			r.M42 = left.M41 * right.M12 + left.M42 * right.M22 + left.M43 * right.M32 + left.M44 * right.M42;
			r.M43 = left.M41 * right.M13 + left.M42 * right.M23 + left.M43 * right.M33 + left.M44 * right.M43;
			r.M44 = left.M41 * right.M14 + left.M42 * right.M24 + left.M43 * right.M34 + left.M44 * right.M44;
			return r;
		}

		public static Matrix operator *(Matrix left, Matrix right) { return Multiply(left, right); }

		public static Matrix RotationX(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			Matrix m = Identity;
			m.M22 = c; m.M23 = s;
			m.M32 = -s; m.M33 = c;
			return m;
		}

		public static Matrix RotationY(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			Matrix m = Identity;
			m.M11 = c; m.M13 = -s;
			m.M31 = s; m.M33 = c;
			return m;
		}

		public static Matrix RotationZ(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			Matrix m = Identity;
			m.M11 = c; m.M12 = s;
			m.M21 = -s; m.M22 = c;
			return m;
		}

		/// <summary>Roll about Z, then pitch about X, then yaw about Y.</summary>
		public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
		{
			return RotationZ(roll) * RotationX(pitch) * RotationY(yaw);
		}

		public static Matrix Scaling(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M11 = x; m.M22 = y; m.M33 = z;
			return m;
		}

		public static Matrix Translation(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M41 = x; m.M42 = y; m.M43 = z;
			return m;
		}
	}

	public struct Quaternion
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Quaternion(float valueX, float valueY, float valueZ, float valueW)
		{
			X = valueX;
			Y = valueY;
			Z = valueZ;
			W = valueW;
		}

		/// <summary>The rotation of Matrix.RotationYawPitchRoll as a quaternion.</summary>
		public static Quaternion RotationYawPitchRoll(float yaw, float pitch, float roll)
		{
			double cy = Math.Cos(yaw / 2), sy = Math.Sin(yaw / 2);
			double cp = Math.Cos(pitch / 2), sp = Math.Sin(pitch / 2);
			double cr = Math.Cos(roll / 2), sr = Math.Sin(roll / 2);
			return new Quaternion(
				(float)(cy * sp * cr + sy * cp * sr),
				(float)(sy * cp * cr - cy * sp * sr),
				(float)(cy * cp * sr - sy * sp * cr),
				(float)(cy * cp * cr + sy * sp * sr));
		}
	}
}
