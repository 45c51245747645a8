// Stands in for the World Wind globe engine's layer-set reader (LayerSet): reads a layer-set file
// (any *.xml in the world's layer directory, e.g. Config\Earth\Layers.xml) with System.Xml. The
// root element is a LayerSet; each member below reads the child element of the same name (a list
// member reads every child of that name), and Has...() tells whether an optional one is there.
using System.Xml;
using WorldWind.Configuration;

namespace LayerSet
{
	public class LayerSetDoc
	{
		/// <summary>
		/// The root element of the file.
		/// </summary>
		public XmlNode Load(string filename)
		{
			return Elements.LoadRoot(filename);
		}
	}

	/// <summary>
	/// A layer set: the root of a layer-set file, or a ChildLayerSet in one.
	/// </summary>
	public class Type_LayerSet
	{
		XmlNode node;

		public Type_LayerSet(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString Name { get { return new SchemaString(Elements.Text(node, "Name")); } }
		public SchemaBoolean ShowAtStartup { get { return new SchemaBoolean(Elements.Text(node, "ShowAtStartup")); } }
		public bool HasShowOnlyOneLayer() { return Elements.Has(node, "ShowOnlyOneLayer"); }
		public SchemaBoolean ShowOnlyOneLayer { get { return new SchemaBoolean(Elements.Text(node, "ShowOnlyOneLayer")); } }
		public bool HasExtendedInformation() { return Elements.Has(node, "ExtendedInformation"); }
		public Type_ExtendedInformation ExtendedInformation { get { return new Type_ExtendedInformation(Elements.Get(node, "ExtendedInformation")); } }
		public bool HasImageLayer() { return Elements.Has(node, "ImageLayer"); }
		public int ImageLayerCount { get { return Elements.Count(node, "ImageLayer"); } }
		public Type_ImageLayer GetImageLayerAt(int index) { return new Type_ImageLayer(Elements.At(node, "ImageLayer", index)); }
		public bool HasQuadTileSet() { return Elements.Has(node, "QuadTileSet"); }
		public int QuadTileSetCount { get { return Elements.Count(node, "QuadTileSet"); } }
		public Type_QuadTileSet2 GetQuadTileSetAt(int index) { return new Type_QuadTileSet2(Elements.At(node, "QuadTileSet", index)); }
		public bool HasPathList() { return Elements.Has(node, "PathList"); }
		public int PathListCount { get { return Elements.Count(node, "PathList"); } }
		public Type_PathList2 GetPathListAt(int index) { return new Type_PathList2(Elements.At(node, "PathList", index)); }
		public bool HasShapeFileLayer() { return Elements.Has(node, "ShapeFileLayer"); }
		public int ShapeFileLayerCount { get { return Elements.Count(node, "ShapeFileLayer"); } }
		public Type_ShapeFileLayer2 GetShapeFileLayerAt(int index) { return new Type_ShapeFileLayer2(Elements.At(node, "ShapeFileLayer", index)); }
		public bool HasIcon() { return Elements.Has(node, "Icon"); }
		public int IconCount { get { return Elements.Count(node, "Icon"); } }
		public Type_Icon GetIconAt(int index) { return new Type_Icon(Elements.At(node, "Icon", index)); }
		public bool HasTiledPlacenameSet() { return Elements.Has(node, "TiledPlacenameSet"); }
		public int TiledPlacenameSetCount { get { return Elements.Count(node, "TiledPlacenameSet"); } }
		public Type_TiledPlacenameSet2 GetTiledPlacenameSetAt(int index) { return new Type_TiledPlacenameSet2(Elements.At(node, "TiledPlacenameSet", index)); }
		public bool HasChildLayerSet() { return Elements.Has(node, "ChildLayerSet"); }
		public int ChildLayerSetCount { get { return Elements.Count(node, "ChildLayerSet"); } }
		public Type_LayerSet GetChildLayerSetAt(int index) { return new Type_LayerSet(Elements.At(node, "ChildLayerSet", index)); }
	}

	public class Type_ExtendedInformation
	{
		XmlNode node;

		public Type_ExtendedInformation(XmlNode node)
		{
			this.node = node;
		}

		public bool HasToolBarImage() { return Elements.Has(node, "ToolBarImage"); }
		public SchemaString ToolBarImage { get { return new SchemaString(Elements.Text(node, "ToolBarImage")); } }
	}

	/// <summary>
	/// A latitude/longitude box in degrees.
	/// </summary>
	public class Type_BoundingBox
	{
		XmlNode node;

		public Type_BoundingBox(XmlNode node)
		{
			this.node = node;
		}

		public Type_Coordinate North { get { return new Type_Coordinate(Elements.Get(node, "North")); } }
		public Type_Coordinate South { get { return new Type_Coordinate(Elements.Get(node, "South")); } }
		public Type_Coordinate West { get { return new Type_Coordinate(Elements.Get(node, "West")); } }
		public Type_Coordinate East { get { return new Type_Coordinate(Elements.Get(node, "East")); } }
	}

	/// <summary>
	/// One image over a box.
	/// </summary>
	public class Type_ImageLayer
	{
		XmlNode node;

		public Type_ImageLayer(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString Name { get { return new SchemaString(Elements.Text(node, "Name")); } }
		public SchemaString TexturePath { get { return new SchemaString(Elements.Text(node, "TexturePath")); } }
		public SchemaDecimal DistanceAboveSurface { get { return new SchemaDecimal(Elements.Text(node, "DistanceAboveSurface")); } }
		public Type_BoundingBox BoundingBox { get { return new Type_BoundingBox(Elements.Get(node, "BoundingBox")); } }
		public SchemaInt Opacity { get { return new SchemaInt(Elements.Text(node, "Opacity")); } }
		public SchemaBoolean TerrainMapped { get { return new SchemaBoolean(Elements.Text(node, "TerrainMapped")); } }
		public SchemaBoolean ShowAtStartup { get { return new SchemaBoolean(Elements.Text(node, "ShowAtStartup")); } }
		public bool HasLegendImagePath() { return Elements.Has(node, "LegendImagePath"); }
		public SchemaString LegendImagePath { get { return new SchemaString(Elements.Text(node, "LegendImagePath")); } }
		public bool HasExtendedInformation() { return Elements.Has(node, "ExtendedInformation"); }
		public Type_ExtendedInformation ExtendedInformation { get { return new Type_ExtendedInformation(Elements.Get(node, "ExtendedInformation")); } }
	}

	/// <summary>
	/// Tiled imagery over a box.
	/// </summary>
	public class Type_QuadTileSet2
	{
		XmlNode node;

		public Type_QuadTileSet2(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString Name { get { return new SchemaString(Elements.Text(node, "Name")); } }
		public Type_ImageAccessor ImageAccessor { get { return new Type_ImageAccessor(Elements.Get(node, "ImageAccessor")); } }
		public SchemaDecimal DistanceAboveSurface { get { return new SchemaDecimal(Elements.Text(node, "DistanceAboveSurface")); } }
		public Type_BoundingBox BoundingBox { get { return new Type_BoundingBox(Elements.Get(node, "BoundingBox")); } }
		public SchemaBoolean TerrainMapped { get { return new SchemaBoolean(Elements.Text(node, "TerrainMapped")); } }
		public SchemaBoolean ShowAtStartup { get { return new SchemaBoolean(Elements.Text(node, "ShowAtStartup")); } }
		public bool HasExtendedInformation() { return Elements.Has(node, "ExtendedInformation"); }
		public Type_ExtendedInformation ExtendedInformation { get { return new Type_ExtendedInformation(Elements.Get(node, "ExtendedInformation")); } }
	}

	/// <summary>
	/// Where the tiles come from: a WMS server, a tile service, a duplicate tile, or local folders only.
	/// </summary>
	public class Type_ImageAccessor
	{
		XmlNode node;

		public Type_ImageAccessor(XmlNode node)
		{
			this.node = node;
		}

		public bool HasPermanantDirectory() { return Elements.Has(node, "PermanantDirectory"); }
		public SchemaString PermanantDirectory { get { return new SchemaString(Elements.Text(node, "PermanantDirectory")); } }
		public SchemaInt TextureSizePixels { get { return new SchemaInt(Elements.Text(node, "TextureSizePixels")); } }
		public SchemaDecimal LevelZeroTileSizeDegrees { get { return new SchemaDecimal(Elements.Text(node, "LevelZeroTileSizeDegrees")); } }
		public SchemaInt NumberLevels { get { return new SchemaInt(Elements.Text(node, "NumberLevels")); } }
		public SchemaString ImageFileExtension { get { return new SchemaString(Elements.Text(node, "ImageFileExtension")); } }
		public bool HasWMSAccessor() { return Elements.Has(node, "WMSAccessor"); }
		public Type_WMSAccessor WMSAccessor { get { return new Type_WMSAccessor(Elements.Get(node, "WMSAccessor")); } }
		public bool HasImageTileService() { return Elements.Has(node, "ImageTileService"); }
		public Type_ImageTileService ImageTileService { get { return new Type_ImageTileService(Elements.Get(node, "ImageTileService")); } }
		public bool HasDuplicateTilePath() { return Elements.Has(node, "DuplicateTilePath"); }
		public SchemaString DuplicateTilePath { get { return new SchemaString(Elements.Text(node, "DuplicateTilePath")); } }
	}

	public class Type_WMSAccessor
	{
		XmlNode node;

		public Type_WMSAccessor(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString ImageFormat { get { return new SchemaString(Elements.Text(node, "ImageFormat")); } }
		public SchemaBoolean UseTransparency { get { return new SchemaBoolean(Elements.Text(node, "UseTransparency")); } }
		public SchemaString ServerGetMapUrl { get { return new SchemaString(Elements.Text(node, "ServerGetMapUrl")); } }
		public SchemaString Version { get { return new SchemaString(Elements.Text(node, "Version")); } }
		public SchemaString WMSLayerName { get { return new SchemaString(Elements.Text(node, "WMSLayerName")); } }
		public bool HasUsername() { return Elements.Has(node, "Username"); }
		public SchemaString Username { get { return new SchemaString(Elements.Text(node, "Username")); } }
		public bool HasPassword() { return Elements.Has(node, "Password"); }
		public SchemaString Password { get { return new SchemaString(Elements.Text(node, "Password")); } }
		public bool HasWMSLayerStyle() { return Elements.Has(node, "WMSLayerStyle"); }
		public SchemaString WMSLayerStyle { get { return new SchemaString(Elements.Text(node, "WMSLayerStyle")); } }
		public bool HasServerLogoFilePath() { return Elements.Has(node, "ServerLogoFilePath"); }
		public SchemaString ServerLogoFilePath { get { return new SchemaString(Elements.Text(node, "ServerLogoFilePath")); } }
	}

	public class Type_ImageTileService
	{
		XmlNode node;

		public Type_ImageTileService(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString DataSetName { get { return new SchemaString(Elements.Text(node, "DataSetName")); } }
		public SchemaString ServerUrl { get { return new SchemaString(Elements.Text(node, "ServerUrl")); } }
		public bool HasServerLogoFilePath() { return Elements.Has(node, "ServerLogoFilePath"); }
		public SchemaString ServerLogoFilePath { get { return new SchemaString(Elements.Text(node, "ServerLogoFilePath")); } }
	}

	/// <summary>
	/// Lines from the path files of a directory.
	/// </summary>
	public class Type_PathList2
	{
		XmlNode node;

		public Type_PathList2(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString Name { get { return new SchemaString(Elements.Text(node, "Name")); } }
		public SchemaDecimal MinDisplayAltitude { get { return new SchemaDecimal(Elements.Text(node, "MinDisplayAltitude")); } }
		public SchemaDecimal MaxDisplayAltitude { get { return new SchemaDecimal(Elements.Text(node, "MaxDisplayAltitude")); } }
		public SchemaString PathsDirectory { get { return new SchemaString(Elements.Text(node, "PathsDirectory")); } }
		public SchemaDecimal DistanceAboveSurface { get { return new SchemaDecimal(Elements.Text(node, "DistanceAboveSurface")); } }
		public bool HasWinColorName() { return Elements.Has(node, "WinColorName"); }
		public SchemaString WinColorName { get { return new SchemaString(Elements.Text(node, "WinColorName")); } }
		public Type_RGBColor RGBColor { get { return new Type_RGBColor(Elements.Get(node, "RGBColor")); } }
		public SchemaBoolean ShowAtStartup { get { return new SchemaBoolean(Elements.Text(node, "ShowAtStartup")); } }
		public bool HasExtendedInformation() { return Elements.Has(node, "ExtendedInformation"); }
		public Type_ExtendedInformation ExtendedInformation { get { return new Type_ExtendedInformation(Elements.Get(node, "ExtendedInformation")); } }
	}

	/// <summary>
	/// Shapes from a shape file.
	/// </summary>
	public class Type_ShapeFileLayer2
	{
		XmlNode node;

		public Type_ShapeFileLayer2(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString Name { get { return new SchemaString(Elements.Text(node, "Name")); } }
		public Type_DisplayFont2 DisplayFont { get { return new Type_DisplayFont2(Elements.Get(node, "DisplayFont")); } }
		public SchemaDecimal DistanceAboveSurface { get { return new SchemaDecimal(Elements.Text(node, "DistanceAboveSurface")); } }
		public SchemaString MasterFilePath { get { return new SchemaString(Elements.Text(node, "MasterFilePath")); } }
		public SchemaDecimal MinimumViewAltitude { get { return new SchemaDecimal(Elements.Text(node, "MinimumViewAltitude")); } }
		public SchemaDecimal MaximumViewAltitude { get { return new SchemaDecimal(Elements.Text(node, "MaximumViewAltitude")); } }
		public bool HasWinColorName() { return Elements.Has(node, "WinColorName"); }
		public SchemaString WinColorName { get { return new SchemaString(Elements.Text(node, "WinColorName")); } }
		public Type_RGBColor RGBColor { get { return new Type_RGBColor(Elements.Get(node, "RGBColor")); } }
		public bool HasScalarKey() { return Elements.Has(node, "ScalarKey"); }
		public SchemaString ScalarKey { get { return new SchemaString(Elements.Text(node, "ScalarKey")); } }
		public bool HasShowBoundaries() { return Elements.Has(node, "ShowBoundaries"); }
		public SchemaBoolean ShowBoundaries { get { return new SchemaBoolean(Elements.Text(node, "ShowBoundaries")); } }
		public bool HasShowFilledRegions() { return Elements.Has(node, "ShowFilledRegions"); }
		public SchemaBoolean ShowFilledRegions { get { return new SchemaBoolean(Elements.Text(node, "ShowFilledRegions")); } }
		public SchemaBoolean ShowAtStartup { get { return new SchemaBoolean(Elements.Text(node, "ShowAtStartup")); } }
		public bool HasExtendedInformation() { return Elements.Has(node, "ExtendedInformation"); }
		public Type_ExtendedInformation ExtendedInformation { get { return new Type_ExtendedInformation(Elements.Get(node, "ExtendedInformation")); } }
	}

	/// <summary>
	/// An icon at a place.
	/// </summary>
	public class Type_Icon
	{
		XmlNode node;

		public Type_Icon(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString Name { get { return new SchemaString(Elements.Text(node, "Name")); } }
		public bool HasDescription() { return Elements.Has(node, "Description"); }
		public SchemaString Description { get { return new SchemaString(Elements.Text(node, "Description")); } }
		public Type_Coordinate Latitude { get { return new Type_Coordinate(Elements.Get(node, "Latitude")); } }
		public Type_Coordinate Longitude { get { return new Type_Coordinate(Elements.Get(node, "Longitude")); } }
		public SchemaDecimal DistanceAboveSurface { get { return new SchemaDecimal(Elements.Text(node, "DistanceAboveSurface")); } }
		public SchemaString TextureFilePath { get { return new SchemaString(Elements.Text(node, "TextureFilePath")); } }
		public SchemaInt IconWidthPixels { get { return new SchemaInt(Elements.Text(node, "IconWidthPixels")); } }
		public SchemaInt IconHeightPixels { get { return new SchemaInt(Elements.Text(node, "IconHeightPixels")); } }
		public bool HasClickableUrl() { return Elements.Has(node, "ClickableUrl"); }
		public SchemaString ClickableUrl { get { return new SchemaString(Elements.Text(node, "ClickableUrl")); } }
		public SchemaBoolean ShowAtStartup { get { return new SchemaBoolean(Elements.Text(node, "ShowAtStartup")); } }
		public bool HasMaximumDisplayAltitude() { return Elements.Has(node, "MaximumDisplayAltitude"); }
		public SchemaDecimal MaximumDisplayAltitude { get { return new SchemaDecimal(Elements.Text(node, "MaximumDisplayAltitude")); } }
		public bool HasMinimumDisplayAltitude() { return Elements.Has(node, "MinimumDisplayAltitude"); }
		public SchemaDecimal MinimumDisplayAltitude { get { return new SchemaDecimal(Elements.Text(node, "MinimumDisplayAltitude")); } }
	}

	/// <summary>
	/// Place names from a placename list file.
	/// </summary>
	public class Type_TiledPlacenameSet2
	{
		XmlNode node;

		public Type_TiledPlacenameSet2(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString Name { get { return new SchemaString(Elements.Text(node, "Name")); } }
		public Type_DisplayFont2 DisplayFont { get { return new Type_DisplayFont2(Elements.Get(node, "DisplayFont")); } }
		public SchemaDecimal DistanceAboveSurface { get { return new SchemaDecimal(Elements.Text(node, "DistanceAboveSurface")); } }
		public SchemaDecimal MaximumDisplayAltitude { get { return new SchemaDecimal(Elements.Text(node, "MaximumDisplayAltitude")); } }
		public SchemaDecimal MinimumDisplayAltitude { get { return new SchemaDecimal(Elements.Text(node, "MinimumDisplayAltitude")); } }
		public SchemaString PlacenameListFilePath { get { return new SchemaString(Elements.Text(node, "PlacenameListFilePath")); } }
		public bool HasWinColorName() { return Elements.Has(node, "WinColorName"); }
		public SchemaString WinColorName { get { return new SchemaString(Elements.Text(node, "WinColorName")); } }
		public Type_RGBColor RGBColor { get { return new Type_RGBColor(Elements.Get(node, "RGBColor")); } }
		public bool HasIconFilePath() { return Elements.Has(node, "IconFilePath"); }
		public SchemaString IconFilePath { get { return new SchemaString(Elements.Text(node, "IconFilePath")); } }
		public SchemaBoolean ShowAtStartup { get { return new SchemaBoolean(Elements.Text(node, "ShowAtStartup")); } }
		public bool HasExtendedInformation() { return Elements.Has(node, "ExtendedInformation"); }
		public Type_ExtendedInformation ExtendedInformation { get { return new Type_ExtendedInformation(Elements.Get(node, "ExtendedInformation")); } }
	}

	/// <summary>
	/// Font family, size in points, and optional style.
	/// </summary>
	public class Type_DisplayFont2
	{
		XmlNode node;

		public Type_DisplayFont2(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString Family { get { return new SchemaString(Elements.Text(node, "Family")); } }
		public SchemaDecimal Size { get { return new SchemaDecimal(Elements.Text(node, "Size")); } }
		public bool HasStyle() { return Elements.Has(node, "Style"); }
		public StyleType2 Style { get { return new StyleType2(Elements.Get(node, "Style")); } }
	}

	public class StyleType2
	{
		XmlNode node;

		public StyleType2(XmlNode node)
		{
			this.node = node;
		}

		public bool HasIsItalic() { return Elements.Has(node, "IsItalic"); }
		public SchemaBoolean IsItalic { get { return new SchemaBoolean(Elements.Text(node, "IsItalic")); } }
		public bool HasIsBold() { return Elements.Has(node, "IsBold"); }
		public SchemaBoolean IsBold { get { return new SchemaBoolean(Elements.Text(node, "IsBold")); } }
	}

	/// <summary>
	/// Colour components 0..255.
	/// </summary>
	public class Type_RGBColor
	{
		XmlNode node;

		public Type_RGBColor(XmlNode node)
		{
			this.node = node;
		}

		public SchemaInt Red { get { return new SchemaInt(Elements.Text(node, "Red")); } }
		public SchemaInt Green { get { return new SchemaInt(Elements.Text(node, "Green")); } }
		public SchemaInt Blue { get { return new SchemaInt(Elements.Text(node, "Blue")); } }
	}

	/// <summary>
	/// A latitude or longitude in degrees, in a Value element.
	/// </summary>
	public class Type_Coordinate
	{
		XmlNode node;

		public Type_Coordinate(XmlNode node)
		{
			this.node = node;
		}

		public SchemaDecimal Value2 { get { return new SchemaDecimal(Elements.Text(node, "Value")); } }
	}
}
