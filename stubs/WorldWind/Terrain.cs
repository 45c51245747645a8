// Stands in for the World Wind globe engine's terrain (TerrainAccessor, TerrainTileService). There
// is no terrain data here: every elevation is 0 m. The accessors keep what they are given and
// download nothing.
using WorldWind.Net.Wms;

namespace WorldWind.Terrain
{
	public enum TerrainDataFormat
	{
		Bil
	}

	public enum CompressionType
	{
		None
	}

	/// <summary>
	/// Elevations of a latitude/longitude box, from a WMS server or a tile service, with finer
	/// accessors for parts of the box.
	/// </summary>
	public class TerrainAccessor
	{
		string name;
		double west;
		double south;
		double east;
		double north;
		WMSLayerAccessor wmsLayerAccessor;
		TerrainTileService terrainTileService;
		TerrainAccessor[] higherResolutionSubsets;

		/// <summary>
		/// An accessor without a data source, for a world described without one.
		/// </summary>
		internal TerrainAccessor()
		{
		}

		public TerrainAccessor(string name, double west, double south, double east, double north,
			WMSLayerAccessor wmsLayerAccessor, TerrainAccessor[] higherResolutionSubsets)
		{
			this.name = name;
			this.west = west;
			this.south = south;
			this.east = east;
			this.north = north;
			this.wmsLayerAccessor = wmsLayerAccessor;
			this.higherResolutionSubsets = higherResolutionSubsets;
		}

		public TerrainAccessor(string name, double west, double south, double east, double north,
			TerrainTileService terrainTileService, TerrainAccessor[] higherResolutionSubsets)
		{
			this.name = name;
			this.west = west;
			this.south = south;
			this.east = east;
			this.north = north;
			this.terrainTileService = terrainTileService;
			this.higherResolutionSubsets = higherResolutionSubsets;
		}

		/// <summary>
		/// Elevation in metres at a latitude and longitude in degrees: always 0, as there is no
		/// terrain data here.
		/// </summary>
		public double GetElevationAt(double latitude, double longitude)
		{
			return 0;
		}
	}

	/// <summary>
	/// A server of elevation tiles and the local folder for them.
	/// </summary>
	public class TerrainTileService
	{
		string serverUrl;
		string dataSet;
		double levelZeroTileSizeDegrees;
		int samplesPerTile;
		TerrainDataFormat dataFormat;
		string fileExtension;
		int numberLevels;
		CompressionType compressionType;
		string terrainTileDirectory;

		public TerrainTileService(string serverUrl, string dataSet, double levelZeroTileSizeDegrees,
			int samplesPerTile, TerrainDataFormat dataFormat, string fileExtension, int numberLevels,
			CompressionType compressionType, string terrainTileDirectory)
		{
			this.serverUrl = serverUrl;
			this.dataSet = dataSet;
			this.levelZeroTileSizeDegrees = levelZeroTileSizeDegrees;
			this.samplesPerTile = samplesPerTile;
			this.dataFormat = dataFormat;
			this.fileExtension = fileExtension;
			this.numberLevels = numberLevels;
			this.compressionType = compressionType;
			this.terrainTileDirectory = terrainTileDirectory;
		}
	}
}
