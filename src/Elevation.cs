/*
 * Converts terrain heights between feet and meters and into distances from the globe centre for
 * drawing; Init must store the terrain accessor and globe constants before any of the static
 * lookups run.
 */
using System.Xml.Serialization;
using WorldWind;
using WorldWind.Terrain;
using WorldWind.Net;
using Microsoft.DirectX.Direct3D;
using WorldWind.Net.Wms;
using WorldWind.Renderable;

namespace ALRITRA {
	public struct Elevation {

		public double elevationFt;
		public static float		VerticalExaggeration;
		public static double	EquatorialRadius;
		static TerrainAccessor	terrainAccessor;

		public static void Init(float verticalExaggeration, double equatorialRadius, TerrainAccessor _terrainAccessor) {
			VerticalExaggeration = verticalExaggeration;
			EquatorialRadius = equatorialRadius;
			terrainAccessor = _terrainAccessor;
		}

		public static double GetElevationAtMeters(double dLat, double dLon)
		{
			return terrainAccessor.GetElevationAt(dLat, dLon);
		}

		public static double GetElevationAtFeet(double dLat, double dLon)
		{
			return terrainAccessor.GetElevationAt(dLat, dLon) * 3.2808;
		}

		internal static double ElevationFtToAltitude(double elevationFt)
		{
			// Adds the exaggerated height in meters to the equatorial radius: with exaggeration 2,
			// 1000 ft gives the radius plus about 609.6 m.
			return (EquatorialRadius + VerticalExaggeration * (elevationFt * 0.30480370641307));
		}

		internal static double ElevationMToAltitude(double elevationM)
		{
			return (EquatorialRadius + VerticalExaggeration * elevationM);
		}

		[XmlIgnore()]
		public double AltitudeM {
			get { return (EquatorialRadius + VerticalExaggeration * (elevationFt * 0.30480370641307)); }
		}

		public static Elevation FromMeters(double meters)
		{
			Elevation a;
			// 3.2808 is the reciprocal of the 0.30480370641307 used above, so 100 m stored as
			// 328.08 ft converts back to 100 m.
			a.elevationFt = meters * 3.2808;
			return (a);
		}

		public static Elevation FromFeet(double feet)
		{
			Elevation a;
			a.elevationFt = feet;
			return (a);
		}
	} // end of Elevation
}
