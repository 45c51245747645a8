// Stands in for the World Wind globe engine's image sources (ImageAccessor, ImageTileService,
// WMSLayerAccessor) and its icon loader (ImageHelper). The sources keep what they are given; no
// tile is downloaded or read.
using Microsoft.DirectX.Direct3D;
using WorldWind.Net.Wms;

namespace WorldWind
{
	/// <summary>
	/// Where a tile set's images come from: a WMS server, a tile service, a folder of duplicate
	/// tiles, or only the local folders.
	/// </summary>
	public class ImageAccessor
	{
		string permanentDirectory;
		int textureSizePixels;
		double levelZeroTileSizeDegrees;
		int numberLevels;
		string imageExtension;
		string cacheDirectory;
		WMSLayerAccessor wmsLayerAccessor;
		ImageTileService imageTileService;
		string duplicateTilePath;

		public ImageAccessor(string permanentDirectory, int textureSizePixels, double levelZeroTileSizeDegrees,
			int numberLevels, string imageExtension, string cacheDirectory)
		{
			this.permanentDirectory = permanentDirectory;
			this.textureSizePixels = textureSizePixels;
			this.levelZeroTileSizeDegrees = levelZeroTileSizeDegrees;
			this.numberLevels = numberLevels;
			this.imageExtension = imageExtension;
			this.cacheDirectory = cacheDirectory;
		}

		public ImageAccessor(string permanentDirectory, int textureSizePixels, double levelZeroTileSizeDegrees,
			int numberLevels, string imageExtension, string cacheDirectory, WMSLayerAccessor wmsLayerAccessor)
			: this(permanentDirectory, textureSizePixels, levelZeroTileSizeDegrees, numberLevels, imageExtension, cacheDirectory)
		{
			this.wmsLayerAccessor = wmsLayerAccessor;
		}

		public ImageAccessor(string permanentDirectory, int textureSizePixels, double levelZeroTileSizeDegrees,
			int numberLevels, string imageExtension, string cacheDirectory, ImageTileService imageTileService)
			: this(permanentDirectory, textureSizePixels, levelZeroTileSizeDegrees, numberLevels, imageExtension, cacheDirectory)
		{
			this.imageTileService = imageTileService;
		}

		public ImageAccessor(string permanentDirectory, int textureSizePixels, double levelZeroTileSizeDegrees,
			int numberLevels, string imageExtension, string cacheDirectory, string duplicateTilePath)
			: this(permanentDirectory, textureSizePixels, levelZeroTileSizeDegrees, numberLevels, imageExtension, cacheDirectory)
		{
			this.duplicateTilePath = duplicateTilePath;
		}
	}

	/// <summary>
	/// A tile server and the data set it serves.
	/// </summary>
	public class ImageTileService
	{
		string datasetName;
		string serverUri;
		string serverLogoPath;

		public ImageTileService(string datasetName, string serverUri, string serverLogoPath)
		{
			this.datasetName = datasetName;
			this.serverUri = serverUri;
			this.serverLogoPath = serverLogoPath;
		}
	}

	public static class ImageHelper
	{
		/// <summary>
		/// Loads an icon image as a texture of the device.
		/// </summary>
		public static Texture LoadIconTexture(Device device, string textureFileName)
		{
			return TextureLoader.FromFile(device, textureFileName);
		}
	}
}

namespace WorldWind.Net.Wms
{
	/// <summary>
	/// One layer of a WMS server.
	/// </summary>
	public class WMSLayerAccessor
	{
		public string ImageFormat;
		public bool IsTransparent;
		public string ServerGetMapUrl;
		public string Version;
		public string WMSLayerName;
		public string WMSLayerStyle;
		public string Username;
		public string Password;
		public double BoundingBoxOverlap;
		public string LogoFilePath;
	}
}
