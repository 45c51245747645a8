// Stands in for the World Wind globe engine's world and settings (World, WorldSettings,
// WorldWindSettings, Cache). It draws nothing and keeps no tile cache; it holds the world's layers
// and the settings the program reads and saves.
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.DirectX;
using WorldWind.Renderable;
using WorldWind.Terrain;

namespace WorldWind
{
	public class World
	{
		/// <summary>
		/// Read from the Config folder at the first use of World; Save writes it back.
		/// </summary>
		public static WorldSettings Settings = WorldSettings.Load();

		string name;
		Vector3 position;
		Quaternion orientation;
		double equatorialRadius;
		string cacheDirectory;
		TerrainAccessor terrainAccessor;
		RenderableObjectList renderableObjects;

		/// <summary>
		/// A world description without a terrain accessor gets one without data (0 m everywhere),
		/// since the program reads elevations from the world's accessor.
		/// </summary>
		public World(string name, Vector3 position, Quaternion orientation, float equatorialRadius,
			string cacheDirectory, TerrainAccessor terrainAccessor)
		{
			this.name = name;
			this.position = position;
			this.orientation = orientation;
			this.equatorialRadius = equatorialRadius;
			this.cacheDirectory = cacheDirectory;
			this.terrainAccessor = terrainAccessor != null ? terrainAccessor : new TerrainAccessor();
			this.renderableObjects = new RenderableObjectList(name);
		}

		public string Name
		{
			get { return name; }
		}

		public Vector3 Position
		{
			get { return position; }
		}

		public double EquatorialRadius
		{
			get { return equatorialRadius; }
		}

		public TerrainAccessor TerrainAccessor
		{
			get { return terrainAccessor; }
		}

		public RenderableObjectList RenderableObjects
		{
			get { return renderableObjects; }
		}

		public void Dispose()
		{
			renderableObjects.Dispose();
		}
	}

	/// <summary>
	/// Display settings of the globe, shown in a property grid and kept in Config\WorldSettings.xml.
	/// </summary>
	public class WorldSettings
	{
		static readonly string SettingsFile = Path.Combine(
			Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Config"), "WorldSettings.xml");

		float verticalExaggeration = 3.0f;
		bool showLatLonLines = false;
		bool showPosition = true;
		bool cameraHasInertia = true;
		bool cameraHasMomentum = true;

		public float VerticalExaggeration
		{
			get { return verticalExaggeration; }
			set { verticalExaggeration = value; }
		}

		public bool ShowLatLonLines
		{
			get { return showLatLonLines; }
			set { showLatLonLines = value; }
		}

		public bool ShowPosition
		{
			get { return showPosition; }
			set { showPosition = value; }
		}

		public bool CameraHasInertia
		{
			get { return cameraHasInertia; }
			set { cameraHasInertia = value; }
		}

		public bool CameraHasMomentum
		{
			get { return cameraHasMomentum; }
			set { cameraHasMomentum = value; }
		}

		/// <summary>
		/// The saved settings, or the defaults when none have been saved yet.
		/// </summary>
		internal static WorldSettings Load()
		{
			if (!File.Exists(SettingsFile))
				return new WorldSettings();
			XmlSerializer serializer = new XmlSerializer(typeof(WorldSettings));
			using (FileStream fs = new FileStream(SettingsFile, FileMode.Open))
			{
				return (WorldSettings)serializer.Deserialize(fs);
			}
		}

		public void Save()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(WorldSettings));
			using (FileStream fs = new FileStream(SettingsFile, FileMode.Create))
			{
				serializer.Serialize(fs, this);
			}
		}
	}

	/// <summary>
	/// Folders and cache limits of the globe program.
	/// </summary>
	public class WorldWindSettings
	{
		static readonly string ExePath = Path.GetDirectoryName(Application.ExecutablePath);

		public string ConfigPath = Path.Combine(ExePath, "Config");
		public string CachePath = Path.Combine(ExePath, "Cache");
		public int CacheSizeMegaBytes = 2048;
		public TimeSpan CacheCleanupInterval = TimeSpan.FromMinutes(1);
		public TimeSpan TotalRunTime = TimeSpan.Zero;
	}

	/// <summary>
	/// The tile cache's folder and limits. Nothing is downloaded, so nothing is cached or cleaned.
	/// </summary>
	public class Cache
	{
		string cacheDirectory;
		long cleanupSize;
		long totalSize;
		TimeSpan cleanupFrequency;
		TimeSpan totalRunTime;

		public Cache(string cacheDirectory, long cleanupSize, long totalSize, TimeSpan cleanupFrequency, TimeSpan totalRunTime)
		{
			this.cacheDirectory = cacheDirectory;
			this.cleanupSize = cleanupSize;
			this.totalSize = totalSize;
			this.cleanupFrequency = cleanupFrequency;
			this.totalRunTime = totalRunTime;
		}

		public string CacheDirectory
		{
			get { return cacheDirectory; }
		}
	}
}
