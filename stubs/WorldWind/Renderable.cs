// Stands in for the World Wind globe engine's layers (RenderableObject, RenderableObjectList and
// the layer kinds the layer-set files describe). The layers keep what they are given and draw or
// download nothing; the lists run their children's Initialize, Update and Render each frame.
using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using WorldWind.Terrain;

namespace WorldWind.Renderable
{
	public enum RenderPriority
	{
		Custom,
		Placenames
	}

	public abstract class RenderableObject
	{
		string name;
		Vector3 position;
		Quaternion orientation;
		bool isOn = true;
		RenderPriority renderPriority = RenderPriority.Custom;
		Hashtable metaData = new Hashtable();

		/// <summary>
		/// Set once Initialize has run; the owning list initializes an object that is on and not
		/// yet initialized before its first Update.
		/// </summary>
		public bool isInitialized;

		protected RenderableObject(string name)
		{
			this.name = name;
		}

		protected RenderableObject(string name, Vector3 position, Quaternion orientation)
		{
			this.name = name;
			this.position = position;
			this.orientation = orientation;
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Objects start on; only objects that are on are updated and rendered.
		/// </summary>
		public bool IsOn
		{
			get { return isOn; }
			set { isOn = value; }
		}

		public Vector3 Position
		{
			get { return position; }
		}

		public Quaternion Orientation
		{
			get { return orientation; }
		}

		public RenderPriority RenderPriority
		{
			get { return renderPriority; }
			set { renderPriority = value; }
		}

		public Hashtable MetaData
		{
			get { return metaData; }
		}

		public abstract void Initialize(DrawArgs drawArgs);
		public abstract void Update(DrawArgs drawArgs);
		public abstract void Render(DrawArgs drawArgs);
		public abstract void Dispose();
		public abstract bool PerformSelectionAction(DrawArgs drawArgs);
	}

	/// <summary>
	/// A named list of layers. Children may be added from other threads while frames run, so the
	/// list is locked while it is changed or walked.
	/// </summary>
	public class RenderableObjectList : RenderableObject
	{
		ArrayList childObjects = new ArrayList();
		bool showOnlyOneLayer;

		public RenderableObjectList(string name) : base(name)
		{
		}

		public ArrayList ChildObjects
		{
			get { return childObjects; }
		}

		public int Count
		{
			get { return childObjects.Count; }
		}

		/// <summary>
		/// Marks the children as alternatives (one map source at a time); the list only keeps it.
		/// </summary>
		public bool ShowOnlyOneLayer
		{
			get { return showOnlyOneLayer; }
			set { showOnlyOneLayer = value; }
		}

		public void Add(RenderableObject ro)
		{
			lock (childObjects.SyncRoot)
			{
				childObjects.Add(ro);
			}
		}

		public void Remove(RenderableObject ro)
		{
			lock (childObjects.SyncRoot)
			{
				childObjects.Remove(ro);
			}
		}

		public void TurnOffAllChildren()
		{
			lock (childObjects.SyncRoot)
			{
				foreach (RenderableObject ro in childObjects)
					ro.IsOn = false;
			}
		}

		public override void Initialize(DrawArgs drawArgs)
		{
			isInitialized = true;
		}

		/// <summary>
		/// Each child that is on is initialized once, then updated.
		/// </summary>
		public override void Update(DrawArgs drawArgs)
		{
			lock (childObjects.SyncRoot)
			{
				foreach (RenderableObject ro in childObjects)
				{
					if (!ro.IsOn)
						continue;
					if (!ro.isInitialized)
						ro.Initialize(drawArgs);
					ro.Update(drawArgs);
				}
			}
		}

		public override void Render(DrawArgs drawArgs)
		{
			lock (childObjects.SyncRoot)
			{
				foreach (RenderableObject ro in childObjects)
				{
					if (ro.IsOn)
						ro.Render(drawArgs);
				}
			}
		}

		public override void Dispose()
		{
			lock (childObjects.SyncRoot)
			{
				foreach (RenderableObject ro in childObjects)
					ro.Dispose();
			}
		}

		/// <summary>
		/// True when a child that is on takes the selection.
		/// </summary>
		public override bool PerformSelectionAction(DrawArgs drawArgs)
		{
			lock (childObjects.SyncRoot)
			{
				foreach (RenderableObject ro in childObjects)
				{
					if (ro.IsOn && ro.PerformSelectionAction(drawArgs))
						return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// A list of icons.
	/// </summary>
	public class Icons : RenderableObjectList
	{
		public Icons(string name) : base(name)
		{
		}
	}

	/// <summary>
	/// An icon at a place on the globe; drawn by nothing here.
	/// </summary>
	public class Icon : RenderableObject
	{
		string description;
		double latitude;
		double longitude;
		double distanceAboveSurface;
		World parentWorld;
		string textureFilePath;
		int width;
		int height;
		string clickableUrl;
		double maximumDisplayDistance = double.MaxValue;
		double minimumDisplayDistance;

		public Icon(string name, string description, double latitude, double longitude, double distanceAboveSurface,
			World parentWorld, string textureFilePath, int width, int height, string clickableUrl)
			: base(name)
		{
			this.description = description;
			this.latitude = latitude;
			this.longitude = longitude;
			this.distanceAboveSurface = distanceAboveSurface;
			this.parentWorld = parentWorld;
			this.textureFilePath = textureFilePath;
			this.width = width;
			this.height = height;
			this.clickableUrl = clickableUrl;
		}

		public double MaximumDisplayDistance
		{
			get { return maximumDisplayDistance; }
			set { maximumDisplayDistance = value; }
		}

		public double MinimumDisplayDistance
		{
			get { return minimumDisplayDistance; }
			set { minimumDisplayDistance = value; }
		}

		public override void Initialize(DrawArgs drawArgs) { isInitialized = true; }
		public override void Update(DrawArgs drawArgs) { }
		public override void Render(DrawArgs drawArgs) { }
		public override void Dispose() { }
		public override bool PerformSelectionAction(DrawArgs drawArgs) { return false; }
	}

	/// <summary>
	/// One image spread over a latitude/longitude box; neither loaded nor downloaded here.
	/// </summary>
	public class ImageLayer : RenderableObject
	{
		Vector3 parentPosition;
		float layerRadius;
		string imagePath;
		float south;
		float north;
		float west;
		float east;
		byte opacity;
		TerrainAccessor terrainAccessor;
		string imageUrl;
		string legendImagePath;

		public ImageLayer(string name, Vector3 parentPosition, float layerRadius, string imagePath,
			float south, float north, float west, float east, byte opacity, TerrainAccessor terrainAccessor)
			: base(name)
		{
			this.parentPosition = parentPosition;
			this.layerRadius = layerRadius;
			this.imagePath = imagePath;
			this.south = south;
			this.north = north;
			this.west = west;
			this.east = east;
			this.opacity = opacity;
			this.terrainAccessor = terrainAccessor;
		}

		public string ImageUrl
		{
			get { return imageUrl; }
			set { imageUrl = value; }
		}

		public string LegendImagePath
		{
			get { return legendImagePath; }
			set { legendImagePath = value; }
		}

		public override void Initialize(DrawArgs drawArgs) { isInitialized = true; }
		public override void Update(DrawArgs drawArgs) { }
		public override void Render(DrawArgs drawArgs) { }
		public override void Dispose() { }
		public override bool PerformSelectionAction(DrawArgs drawArgs) { return false; }
	}

	/// <summary>
	/// Imagery in tiles from an image accessor; no tile is fetched or drawn here.
	/// </summary>
	public class QuadTileSet : RenderableObject
	{
		World parentWorld;
		double distanceAboveSurface;
		double north;
		double south;
		double west;
		double east;
		TerrainAccessor terrainAccessor;
		ImageAccessor imageAccessor;

		public QuadTileSet(string name, World parentWorld, double distanceAboveSurface,
			double north, double south, double west, double east,
			TerrainAccessor terrainAccessor, ImageAccessor imageAccessor)
			: base(name)
		{
			this.parentWorld = parentWorld;
			this.distanceAboveSurface = distanceAboveSurface;
			this.north = north;
			this.south = south;
			this.west = west;
			this.east = east;
			this.terrainAccessor = terrainAccessor;
			this.imageAccessor = imageAccessor;
		}

		public override void Initialize(DrawArgs drawArgs) { isInitialized = true; }
		public override void Update(DrawArgs drawArgs) { }
		public override void Render(DrawArgs drawArgs) { }
		public override void Dispose() { }
		public override bool PerformSelectionAction(DrawArgs drawArgs) { return false; }
	}

	/// <summary>
	/// Lines from the path files of a directory; the files are not read here.
	/// </summary>
	public class PathList : RenderableObject
	{
		World parentWorld;
		double minDisplayAltitude;
		double maxDisplayAltitude;
		string pathsDirectory;
		double distanceAboveSurface;
		Color color;
		TerrainAccessor terrainAccessor;

		public PathList(string name, World parentWorld, double minDisplayAltitude, double maxDisplayAltitude,
			string pathsDirectory, double distanceAboveSurface, Color color, TerrainAccessor terrainAccessor)
			: base(name)
		{
			this.parentWorld = parentWorld;
			this.minDisplayAltitude = minDisplayAltitude;
			this.maxDisplayAltitude = maxDisplayAltitude;
			this.pathsDirectory = pathsDirectory;
			this.distanceAboveSurface = distanceAboveSurface;
			this.color = color;
			this.terrainAccessor = terrainAccessor;
		}

		public override void Initialize(DrawArgs drawArgs) { isInitialized = true; }
		public override void Update(DrawArgs drawArgs) { }
		public override void Render(DrawArgs drawArgs) { }
		public override void Dispose() { }
		public override bool PerformSelectionAction(DrawArgs drawArgs) { return false; }
	}

	/// <summary>
	/// Shapes from a shape file; the file is not read here.
	/// </summary>
	public class ShapeLayer : RenderableObject
	{
		World parentWorld;
		double distanceAboveSurface;
		string masterFilePath;
		double minimumViewAltitude;
		double maximumViewAltitude;
		Microsoft.DirectX.Direct3D.Font font;
		Color color;
		string scalarKey;
		bool showBoundaries;
		bool showFilledRegions;

		public ShapeLayer(string name, World parentWorld, double distanceAboveSurface, string masterFilePath,
			double minimumViewAltitude, double maximumViewAltitude, Microsoft.DirectX.Direct3D.Font font,
			Color color, string scalarKey, bool showBoundaries, bool showFilledRegions)
			: base(name)
		{
			this.parentWorld = parentWorld;
			this.distanceAboveSurface = distanceAboveSurface;
			this.masterFilePath = masterFilePath;
			this.minimumViewAltitude = minimumViewAltitude;
			this.maximumViewAltitude = maximumViewAltitude;
			this.font = font;
			this.color = color;
			this.scalarKey = scalarKey;
			this.showBoundaries = showBoundaries;
			this.showFilledRegions = showFilledRegions;
		}

		public override void Initialize(DrawArgs drawArgs) { isInitialized = true; }
		public override void Update(DrawArgs drawArgs) { }
		public override void Render(DrawArgs drawArgs) { }
		public override void Dispose() { }
		public override bool PerformSelectionAction(DrawArgs drawArgs) { return false; }
	}

	/// <summary>
	/// Place names from a placename list file; the file is not read here.
	/// </summary>
	public class TiledPlacenameSet : RenderableObject
	{
		World parentWorld;
		double distanceAboveSurface;
		double maximumDisplayAltitude;
		double minimumDisplayAltitude;
		string placenameListFilePath;
		FontDescription fontDescription;
		Color color;
		string iconFilePath;

		public TiledPlacenameSet(string name, World parentWorld, double distanceAboveSurface,
			double maximumDisplayAltitude, double minimumDisplayAltitude, string placenameListFilePath,
			FontDescription fontDescription, Color color, string iconFilePath)
			: base(name)
		{
			this.parentWorld = parentWorld;
			this.distanceAboveSurface = distanceAboveSurface;
			this.maximumDisplayAltitude = maximumDisplayAltitude;
			this.minimumDisplayAltitude = minimumDisplayAltitude;
			this.placenameListFilePath = placenameListFilePath;
			this.fontDescription = fontDescription;
			this.color = color;
			this.iconFilePath = iconFilePath;
		}

		public override void Initialize(DrawArgs drawArgs) { isInitialized = true; }
		public override void Update(DrawArgs drawArgs) { }
		public override void Render(DrawArgs drawArgs) { }
		public override void Dispose() { }
		public override bool PerformSelectionAction(DrawArgs drawArgs) { return false; }
	}
}
