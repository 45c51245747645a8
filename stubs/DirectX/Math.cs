// Stands in for Managed DirectX 1.1 (assembly Microsoft.DirectX): the vector, matrix and quaternion
// math of the renderer. The renderer itself is not rebuilt here and draws nothing; this math is
// real. Direct3D conventions: row vectors (v * M), left-handed rotations, translation in M41..M43.
using System;

namespace Microsoft.DirectX
{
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

		public static Vector2 operator +(Vector2 left, Vector2 right) { return new Vector2(left.X + right.X, left.Y + right.Y); }
		public static Vector2 operator -(Vector2 left, Vector2 right) { return new Vector2(left.X - right.X, left.Y - right.Y); }
		public static Vector2 operator -(Vector2 vec) { return new Vector2(-vec.X, -vec.Y); }
		public static Vector2 operator *(Vector2 left, float right) { return new Vector2(left.X * right, left.Y * right); }
		public static Vector2 operator *(float left, Vector2 right) { return right * left; }
		public static bool operator ==(Vector2 left, Vector2 right) { return left.X == right.X && left.Y == right.Y; }
		public static bool operator !=(Vector2 left, Vector2 right) { return !(left == right); }

		public override bool Equals(object compare) { return compare is Vector2 && this == (Vector2)compare; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }

		public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
		public float LengthSq() { return X * X + Y * Y; }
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

		public static Vector3 operator +(Vector3 left, Vector3 right) { return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z); }
		public static Vector3 operator -(Vector3 left, Vector3 right) { return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z); }
		public static Vector3 operator -(Vector3 vec) { return new Vector3(-vec.X, -vec.Y, -vec.Z); }
		public static Vector3 operator *(Vector3 left, float right) { return new Vector3(left.X * right, left.Y * right, left.Z * right); }
		public static Vector3 operator *(float left, Vector3 right) { return right * left; }
		public static bool operator ==(Vector3 left, Vector3 right) { return left.X == right.X && left.Y == right.Y && left.Z == right.Z; }
		public static bool operator !=(Vector3 left, Vector3 right) { return !(left == right); }

		public override bool Equals(object compare) { return compare is Vector3 && this == (Vector3)compare; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }

		public float Length() { return (float)Math.Sqrt(LengthSq()); }
		public float LengthSq() { return X * X + Y * Y + Z * Z; }
		public static float Length(Vector3 source) { return source.Length(); }
		public static float LengthSq(Vector3 source) { return source.LengthSq(); }

		public void Normalize()
		{
			this = Normalize(this);
		}

		public static Vector3 Normalize(Vector3 source)
		{
			float length = source.Length();
			if (length == 0)
				return new Vector3();
			return source * (1f / length);
		}

		public static Vector3 Add(Vector3 left, Vector3 right) { return left + right; }
		public static Vector3 Subtract(Vector3 left, Vector3 right) { return left - right; }
		public static Vector3 Scale(Vector3 source, float scalingFactor) { return source * scalingFactor; }
		public static float Dot(Vector3 left, Vector3 right) { return left.X * right.X + left.Y * right.Y + left.Z * right.Z; }

		public static Vector3 Cross(Vector3 left, Vector3 right)
		{
			return new Vector3(
				left.Y * right.Z - left.Z * right.Y,
				left.Z * right.X - left.X * right.Z,
				left.X * right.Y - left.Y * right.X);
		}

		/// <summary>Transforms the point (x, y, z, 1) by the matrix and divides by the resulting w.</summary>
		public static Vector3 TransformCoordinate(Vector3 source, Matrix sourceMatrix)
		{
			Vector4 v = Vector4.Transform(new Vector4(source.X, source.Y, source.Z, 1f), sourceMatrix);
			float w = v.W == 0 ? 1f : v.W;
			return new Vector3(v.X / w, v.Y / w, v.Z / w);
		}

		public void TransformCoordinate(Matrix sourceMatrix)
		{
			this = TransformCoordinate(this, sourceMatrix);
		}

		/// <summary>Transforms the direction (x, y, z, 0) by the matrix: no translation.</summary>
		public static Vector3 TransformNormal(Vector3 source, Matrix sourceMatrix)
		{
			Matrix m = sourceMatrix;
			return new Vector3(
				source.X * m.M11 + source.Y * m.M21 + source.Z * m.M31,
				source.X * m.M12 + source.Y * m.M22 + source.Z * m.M32,
				source.X * m.M13 + source.Y * m.M23 + source.Z * m.M33);
		}

		/// <summary>Object space to screen space: world, view and projection, then the viewport
		/// (Z scaled into MinZ..MaxZ).</summary>
		public static Vector3 Project(Vector3 v, object viewport, Matrix projection, Matrix view, Matrix world)
		{
			Direct3D.Viewport vp = (Direct3D.Viewport)viewport;
			Vector3 c = TransformCoordinate(v, world * view * projection);
			return new Vector3(
				vp.X + (1f + c.X) * vp.Width / 2f,
				vp.Y + (1f - c.Y) * vp.Height / 2f,
				vp.MinZ + c.Z * (vp.MaxZ - vp.MinZ));
		}

		public void Project(object viewport, Matrix projection, Matrix view, Matrix world)
		{
			this = Project(this, viewport, projection, view, world);
		}

		/// <summary>Screen space back to object space: the inverse of Project.</summary>
		public static Vector3 Unproject(Vector3 v, object viewport, Matrix projection, Matrix view, Matrix world)
		{
			Direct3D.Viewport vp = (Direct3D.Viewport)viewport;
			Vector3 c = new Vector3(
				(v.X - vp.X) * 2f / vp.Width - 1f,
				1f - (v.Y - vp.Y) * 2f / vp.Height,
				(v.Z - vp.MinZ) / (vp.MaxZ - vp.MinZ));
			return TransformCoordinate(c, Matrix.Invert(world * view * projection));
		}

		public void Unproject(object viewport, Matrix projection, Matrix view, Matrix world)
		{
			this = Unproject(this, viewport, projection, view, world);
		}

		public override string ToString()
		{
			return string.Format("X: {0} Y: {1} Z: {2}", X, Y, Z);
		}
	}

	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float valueX, float valueY, float valueZ, float valueW)
		{
			X = valueX;
			Y = valueY;
			Z = valueZ;
			W = valueW;
		}

		public static Vector4 Transform(Vector4 source, Matrix m)
		{
			return new Vector4(
				source.X * m.M11 + source.Y * m.M21 + source.Z * m.M31 + source.W * m.M41,
				source.X * m.M12 + source.Y * m.M22 + source.Z * m.M32 + source.W * m.M42,
				source.X * m.M13 + source.Y * m.M23 + source.Z * m.M33 + source.W * m.M43,
				source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + source.W * m.M44);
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

		public static Matrix Zero { get { return new Matrix(); } }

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

		public void Multiply(Matrix source)
		{
			this = Multiply(this, source);
		}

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

		public static Matrix RotationQuaternion(Quaternion quat)
		{
			float x = quat.X, y = quat.Y, z = quat.Z, w = quat.W;
			Matrix m = Identity;
			m.M11 = 1 - 2 * (y * y + z * z); m.M12 = 2 * (x * y + z * w); m.M13 = 2 * (x * z - y * w);
			m.M21 = 2 * (x * y - z * w); m.M22 = 1 - 2 * (x * x + z * z); m.M23 = 2 * (y * z + x * w);
			m.M31 = 2 * (x * z + y * w); m.M32 = 2 * (y * z - x * w); m.M33 = 1 - 2 * (x * x + y * y);
			return m;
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

		public static Matrix Translation(Vector3 v)
		{
			return Translation(v.X, v.Y, v.Z);
		}

		/// <summary>Inverse by cofactors (the callers never invert a singular matrix).</summary>
		public static Matrix Invert(Matrix source)
		{
			float[] a = {
				source.M11, source.M12, source.M13, source.M14,
				source.M21, source.M22, source.M23, source.M24,
				source.M31, source.M32, source.M33, source.M34,
				source.M41, source.M42, source.M43, source.M44 };
			float[] inv = new float[16];
			inv[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
			inv[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
			inv[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
			inv[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
			inv[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
			inv[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
			inv[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
			inv[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
			inv[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
			inv[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
			inv[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
			inv[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
			inv[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
			inv[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
			inv[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
			inv[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
			float det = a[0] * inv[0] + a[1] * inv[4] + a[2] * inv[8] + a[3] * inv[12];
			float f = 1f / det;
			Matrix r;
			r.M11 = inv[0] * f; r.M12 = inv[1] * f; r.M13 = inv[2] * f; r.M14 = inv[3] * f;
			r.M21 = inv[4] * f; r.M22 = inv[5] * f; r.M23 = inv[6] * f; r.M24 = inv[7] * f;
			r.M31 = inv[8] * f; r.M32 = inv[9] * f; r.M33 = inv[10] * f; r.M34 = inv[11] * f;
			r.M41 = inv[12] * f; r.M42 = inv[13] * f; r.M43 = inv[14] * f; r.M44 = inv[15] * f;
			return r;
		}

		public void Invert()
		{
			this = Invert(this);
		}

		/// <summary>Left-handed view matrix looking from eye at target.</summary>
		public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
		{
			Vector3 zaxis = Vector3.Normalize(cameraTarget - cameraPosition);
			Vector3 xaxis = Vector3.Normalize(Vector3.Cross(cameraUpVector, zaxis));
			Vector3 yaxis = Vector3.Cross(zaxis, xaxis);
			Matrix m = Identity;
			m.M11 = xaxis.X; m.M12 = yaxis.X; m.M13 = zaxis.X;
			m.M21 = xaxis.Y; m.M22 = yaxis.Y; m.M23 = zaxis.Y;
			m.M31 = xaxis.Z; m.M32 = yaxis.Z; m.M33 = zaxis.Z;
			m.M41 = -Vector3.Dot(xaxis, cameraPosition);
			m.M42 = -Vector3.Dot(yaxis, cameraPosition);
			m.M43 = -Vector3.Dot(zaxis, cameraPosition);
			return m;
		}

		/// <summary>Left-handed perspective projection; depth 0 at the near plane, 1 at the far.</summary>
		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
		{
			float yScale = (float)(1.0 / Math.Tan(fieldOfViewY / 2));
			Matrix m = new Matrix();
			m.M11 = yScale / aspectRatio;
			m.M22 = yScale;
			m.M33 = zfarPlane / (zfarPlane - znearPlane);
			m.M34 = 1f;
			m.M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane);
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

		public static Quaternion Identity { get { return new Quaternion(0, 0, 0, 1); } }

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

		/// <summary>The rotation q1 followed by q2 (as the matrices q1 * q2).</summary>
		public static Quaternion Multiply(Quaternion q1, Quaternion q2)
		{
			Quaternion a = q2, b = q1;
			return new Quaternion(
				a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
				a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
				a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
				a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
		}

		public static Quaternion operator *(Quaternion left, Quaternion right) { return Multiply(left, right); }

		public static bool operator ==(Quaternion left, Quaternion right) { return left.X == right.X && left.Y == right.Y && left.Z == right.Z && left.W == right.W; }
		public static bool operator !=(Quaternion left, Quaternion right) { return !(left == right); }
		public override bool Equals(object compare) { return compare is Quaternion && this == (Quaternion)compare; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode() ^ W.GetHashCode(); }
	}
}
