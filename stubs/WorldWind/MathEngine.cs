// Stands in for the World Wind globe engine's math (MathEngine, Angle). The math is real:
// latitude and longitude on a sphere centred at the origin, z towards the north pole.
using System;
using Microsoft.DirectX;

namespace WorldWind
{
	/// <summary>
	/// An angle kept in radians.
	/// </summary>
	public struct Angle
	{
		public double Radians;

		public static readonly Angle Zero = new Angle();

		public double Degrees
		{
			get { return MathEngine.RadiansToDegrees(Radians); }
		}

		public static Angle FromRadians(double radians)
		{
			Angle res = new Angle();
			res.Radians = radians;
			return res;
		}

		public static Angle FromDegrees(double degrees)
		{
			return FromRadians(MathEngine.DegreesToRadians(degrees));
		}

		/// <summary>
		/// A NaN angle marks "no answer", for example a pick that missed the globe.
		/// </summary>
		public static bool IsNaN(Angle a)
		{
			return double.IsNaN(a.Radians);
		}

		public static bool operator ==(Angle a, Angle b) { return a.Radians == b.Radians; }
		public static bool operator !=(Angle a, Angle b) { return a.Radians != b.Radians; }
		public static bool operator <(Angle a, Angle b) { return a.Radians < b.Radians; }
		public static bool operator >(Angle a, Angle b) { return a.Radians > b.Radians; }

		public override bool Equals(object obj)
		{
			return obj is Angle && ((Angle)obj).Radians == Radians;
		}

		public override int GetHashCode()
		{
			return Radians.GetHashCode();
		}
	}

	public static class MathEngine
	{
		public static double DegreesToRadians(double degrees)
		{
			return Math.PI * degrees / 180.0;
		}

		public static double RadiansToDegrees(double radians)
		{
			return radians * 180.0 / Math.PI;
		}

		/// <summary>
		/// Point at latitude and longitude in degrees, at the given distance from the centre:
		/// x = r cosLat cosLon, y = r cosLat sinLon, z = r sinLat.
		/// </summary>
		public static Vector3 SphericalToCartesian(double latitude, double longitude, double radius)
		{
			double lat = DegreesToRadians(latitude);
			double lon = DegreesToRadians(longitude);
			double radCosLat = radius * Math.Cos(lat);
			return new Vector3(
				(float)(radCosLat * Math.Cos(lon)),
				(float)(radCosLat * Math.Sin(lon)),
				(float)(radius * Math.Sin(lat)));
		}

		public static Vector3 SphericalToCartesian(Angle latitude, Angle longitude, double radius)
		{
			return SphericalToCartesian(latitude.Degrees, longitude.Degrees, radius);
		}

		/// <summary>
		/// The inverse of SphericalToCartesian: X is the distance from the centre, Y the latitude
		/// and Z the longitude, both in radians.
		/// </summary>
		public static Vector3 CartesianToSpherical(float x, float y, float z)
		{
			double rho = Math.Sqrt((double)x * x + (double)y * y + (double)z * z);
			double latitude = Math.Asin(z / rho);
			double longitude = Math.Atan2(y, x);
			return new Vector3((float)rho, (float)latitude, (float)longitude);
		}

		/// <summary>
		/// Great-circle angle between two points (haversine formula).
		/// </summary>
		public static Angle SphericalDistance(Angle latA, Angle lonA, Angle latB, Angle lonB)
		{
			double sinHalfLat = Math.Sin((latB.Radians - latA.Radians) / 2);
			double sinHalfLon = Math.Sin((lonB.Radians - lonA.Radians) / 2);
			double a = sinHalfLat * sinHalfLat +
				Math.Cos(latA.Radians) * Math.Cos(latB.Radians) * sinHalfLon * sinHalfLon;
			return Angle.FromRadians(2 * Math.Asin(Math.Min(1.0, Math.Sqrt(a))));
		}
	}
}
