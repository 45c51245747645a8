// Stands in for the World Wind globe engine's camera (CameraBase, Frustum, BoundingBox). It draws
// nothing. Its view is one plain mapping between the globe and the window's pixels: the window
// shows a latitude/longitude rectangle centred on the camera, ViewRange degrees high (growing with
// the altitude), with the same number of pixels per degree across. Project, PickingRayIntersection
// and the frustum tests all use that mapping, so a projected point picks back to itself.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;

namespace WorldWind.Camera
{
	public class CameraBase
	{
		/// <summary>
		/// Vertical field of view; at altitude h the window spans 2 h tan(fov/2) of ground.
		/// </summary>
		const double FieldOfViewDegrees = 45.0;

		double worldRadius;
		Control window;
		Frustum viewFrustum;

		Angle latitude;
		Angle longitude;
		Angle tilt;
		double altitude;

		/// <summary>
		/// Set by the program when the camera follows the aircraft; the plain view only keeps it.
		/// </summary>
		public bool CameraOnGlider;
		/// <summary>
		/// Aircraft latitude and longitude in degrees and its distance from the centre; kept only.
		/// </summary>
		public Vector3 PositionGliderLatLon;

		internal CameraBase(double worldRadius, Control window)
		{
			this.worldRadius = worldRadius;
			this.window = window;
			this.viewFrustum = new Frustum(this);
			this.altitude = 2 * worldRadius;
		}

		public Angle Latitude
		{
			get { return latitude; }
		}

		public Angle Longitude
		{
			get { return longitude; }
		}

		public Angle Tilt
		{
			get { return tilt; }
		}

		/// <summary>
		/// Height above the globe's surface in metres. The camera does not animate, so it is
		/// always at its target altitude.
		/// </summary>
		public double Altitude
		{
			get { return altitude; }
			set { altitude = value; }
		}

		public double TargetAltitude
		{
			get { return altitude; }
		}

		/// <summary>
		/// Latitude span the window shows, at most half the globe.
		/// </summary>
		public Angle ViewRange
		{
			get
			{
				double range = 2 * altitude * Math.Tan(MathEngine.DegreesToRadians(FieldOfViewDegrees / 2)) / worldRadius;
				return Angle.FromRadians(Math.Min(Math.PI, range));
			}
		}

		public Angle TrueViewRange
		{
			get { return ViewRange; }
		}

		/// <summary>
		/// Camera point in the globe's coordinates, above its latitude and longitude.
		/// </summary>
		public Vector3 Position
		{
			get { return MathEngine.SphericalToCartesian(latitude, longitude, worldRadius + altitude); }
		}

		public Frustum ViewFrustum
		{
			get { return viewFrustum; }
		}

		/// <summary>
		/// Angles in degrees, altitude in metres. A NaN argument leaves that value as it is. The
		/// plain view has no heading or bank, so those two are not kept.
		/// </summary>
		public void SetPosition(double lat, double lon, double heading, double altitude, double tilt, double bank)
		{
			if (!double.IsNaN(lat))
				this.latitude = Angle.FromDegrees(lat);
			if (!double.IsNaN(lon))
				this.longitude = Angle.FromDegrees(lon);
			if (!double.IsNaN(altitude))
				this.altitude = altitude;
			if (!double.IsNaN(tilt))
				this.tilt = Angle.FromDegrees(tilt);
		}

		/// <summary>
		/// Positive zooms in: +0.5 divides the altitude by 2^0.5, -0.5 multiplies it by 2^0.5.
		/// </summary>
		public void Zoom(float percent)
		{
			altitude *= Math.Pow(2, -percent);
		}

		/// <summary>
		/// Window pixel of a point; Z is 0, the plain view has no depth.
		/// </summary>
		public Vector3 Project(Vector3 point)
		{
			Vector3 spherical = MathEngine.CartesianToSpherical(point.X, point.Y, point.Z);
			double lat = MathEngine.RadiansToDegrees(spherical.Y);
			double lon = MathEngine.RadiansToDegrees(spherical.Z);
			Size size = window.ClientSize;
			double pixelsPerDegree = PixelsPerDegree;
			return new Vector3(
				(float)(size.Width / 2.0 + LongitudeOffset(lon) * pixelsPerDegree),
				(float)(size.Height / 2.0 - (lat - latitude.Degrees) * pixelsPerDegree),
				0);
		}

		/// <summary>
		/// Latitude and longitude under a window pixel; both NaN when the pixel is beyond a pole.
		/// </summary>
		public void PickingRayIntersection(int screenX, int screenY, out Angle lat, out Angle lon)
		{
			Size size = window.ClientSize;
			double pixelsPerDegree = PixelsPerDegree;
			double pickedLat = latitude.Degrees + (size.Height / 2.0 - screenY) / pixelsPerDegree;
			double pickedLon = longitude.Degrees + (screenX - size.Width / 2.0) / pixelsPerDegree;
			if (Math.Abs(pickedLat) > 90)
			{
				lat = Angle.FromRadians(double.NaN);
				lon = Angle.FromRadians(double.NaN);
				return;
			}
			lat = Angle.FromDegrees(pickedLat);
			lon = Angle.FromDegrees(Wrap180(pickedLon));
		}

		double PixelsPerDegree
		{
			get { return window.ClientSize.Height / ViewRange.Degrees; }
		}

		/// <summary>
		/// Half the latitude and longitude spans the window shows, in degrees.
		/// </summary>
		internal double HalfHeightDegrees
		{
			get { return ViewRange.Degrees / 2; }
		}

		internal double HalfWidthDegrees
		{
			get { return window.ClientSize.Width / 2.0 / PixelsPerDegree; }
		}

		/// <summary>
		/// Degrees east of the camera, between -180 and 180.
		/// </summary>
		internal double LongitudeOffset(double lon)
		{
			return Wrap180(lon - longitude.Degrees);
		}

		static double Wrap180(double degrees)
		{
			degrees %= 360;
			if (degrees > 180)
				degrees -= 360;
			else if (degrees < -180)
				degrees += 360;
			return degrees;
		}
	}
}

namespace WorldWind
{
	/// <summary>
	/// What the camera sees: the latitude/longitude rectangle of the window.
	/// </summary>
	public class Frustum
	{
		WorldWind.Camera.CameraBase camera;

		internal Frustum(WorldWind.Camera.CameraBase camera)
		{
			this.camera = camera;
		}

		public bool ContainsPoint(Microsoft.DirectX.Vector3 point)
		{
			Microsoft.DirectX.Vector3 spherical = MathEngine.CartesianToSpherical(point.X, point.Y, point.Z);
			double lat = MathEngine.RadiansToDegrees(spherical.Y);
			double lon = MathEngine.RadiansToDegrees(spherical.Z);
			return Math.Abs(lat - camera.Latitude.Degrees) <= camera.HalfHeightDegrees &&
				Math.Abs(camera.LongitudeOffset(lon)) <= camera.HalfWidthDegrees;
		}

		public bool Intersects(BoundingBox box)
		{
			double centreLon = (box.West + box.East) / 2;
			double halfBoxWidth = Math.Abs(box.East - box.West) / 2;
			return box.North >= camera.Latitude.Degrees - camera.HalfHeightDegrees &&
				box.South <= camera.Latitude.Degrees + camera.HalfHeightDegrees &&
				Math.Abs(camera.LongitudeOffset(centreLon)) <= camera.HalfWidthDegrees + halfBoxWidth;
		}
	}

	/// <summary>
	/// A latitude/longitude box between two distances from the centre.
	/// </summary>
	public class BoundingBox
	{
		internal float South;
		internal float North;
		internal float West;
		internal float East;
		internal float BottomRadius;
		internal float TopRadius;

		public BoundingBox(float south, float north, float west, float east, float bottomRadius, float topRadius)
		{
			South = south;
			North = north;
			West = west;
			East = east;
			BottomRadius = bottomRadius;
			TopRadius = topRadius;
		}
	}
}
