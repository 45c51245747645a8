// Stands in for the World Wind globe engine's world-file reader (WorldXmlDescriptor): reads a world
// file such as Config\Earth.xml with System.Xml. The file's layout:
//   <World>
//     <Name>Earth</Name>
//     <EquatorialRadius>6378137</EquatorialRadius>
//     <LayerDirectory>Earth</LayerDirectory>            (optional; relative to the Config folder)
//     <TerrainAccessor>                                 (optional)
//       <Name/>  <LatLonBoundingBox> <North><Value/></North> <South/> <West/> <East/> </LatLonBoundingBox>
//       <DownloadableWMSSet> <ImageFormat/> <UseTransparency/> <ServerGetMapUrl/> <Version/> <WMSLayerName/>
//         optional: <Username/> <Password/> <WMSLayerStyle/> <BoundingBoxOverlap/> </DownloadableWMSSet>
//       or <TerrainTileService> <ServerUrl/> <DataSetName/> <LevelZeroTileSizeDegrees/> <NumberLevels/>
//         <SamplesPerTile/> <FileExtension/> </TerrainTileService>
//       optional, repeated: <HigherResolutionSubsets> (a TerrainAccessor) </HigherResolutionSubsets>
//     </TerrainAccessor>
//   </World>
using System.Xml;
using WorldWind.Configuration;

namespace WorldXmlDescriptor
{
	public class WorldXmlDescriptorDoc
	{
		/// <summary>
		/// The root element of the file.
		/// </summary>
		public XmlNode Load(string filename)
		{
			return Elements.LoadRoot(filename);
		}
	}

	public class WorldType
	{
		XmlNode node;

		public WorldType(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString Name { get { return new SchemaString(Elements.Text(node, "Name")); } }
		public SchemaDecimal EquatorialRadius { get { return new SchemaDecimal(Elements.Text(node, "EquatorialRadius")); } }

		public bool HasLayerDirectory() { return Elements.Has(node, "LayerDirectory"); }
		public SchemaString LayerDirectory { get { return new SchemaString(Elements.Text(node, "LayerDirectory")); } }

		public bool HasTerrainAccessor() { return Elements.Has(node, "TerrainAccessor"); }
		public TerrainAccessor TerrainAccessor { get { return new TerrainAccessor(Elements.Get(node, "TerrainAccessor")); } }
	}

	public class TerrainAccessor
	{
		XmlNode node;

		public TerrainAccessor(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString Name { get { return new SchemaString(Elements.Text(node, "Name")); } }
		public LatLonBoundingBox LatLonBoundingBox { get { return new LatLonBoundingBox(Elements.Get(node, "LatLonBoundingBox")); } }

		public bool HasHigherResolutionSubsets() { return Elements.Has(node, "HigherResolutionSubsets"); }
		public int HigherResolutionSubsetsCount { get { return Elements.Count(node, "HigherResolutionSubsets"); } }
		public TerrainAccessor GetHigherResolutionSubsetsAt(int index) { return new TerrainAccessor(Elements.At(node, "HigherResolutionSubsets", index)); }

		public bool HasDownloadableWMSSet() { return Elements.Has(node, "DownloadableWMSSet"); }
		public DownloadableWMSSet DownloadableWMSSet { get { return new DownloadableWMSSet(Elements.Get(node, "DownloadableWMSSet")); } }

		public bool HasTerrainTileService() { return Elements.Has(node, "TerrainTileService"); }
		public TerrainTileService TerrainTileService { get { return new TerrainTileService(Elements.Get(node, "TerrainTileService")); } }
	}

	public class LatLonBoundingBox
	{
		XmlNode node;

		public LatLonBoundingBox(XmlNode node)
		{
			this.node = node;
		}

		public Coordinate North { get { return new Coordinate(Elements.Get(node, "North")); } }
		public Coordinate South { get { return new Coordinate(Elements.Get(node, "South")); } }
		public Coordinate West { get { return new Coordinate(Elements.Get(node, "West")); } }
		public Coordinate East { get { return new Coordinate(Elements.Get(node, "East")); } }
	}

	/// <summary>
	/// A latitude or longitude in degrees, in a Value element.
	/// </summary>
	public class Coordinate
	{
		XmlNode node;

		public Coordinate(XmlNode node)
		{
			this.node = node;
		}

		public SchemaDecimal Value { get { return new SchemaDecimal(Elements.Text(node, "Value")); } }
	}

	public class DownloadableWMSSet
	{
		XmlNode node;

		public DownloadableWMSSet(XmlNode node)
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
		public bool HasBoundingBoxOverlap() { return Elements.Has(node, "BoundingBoxOverlap"); }
		public SchemaDecimal BoundingBoxOverlap { get { return new SchemaDecimal(Elements.Text(node, "BoundingBoxOverlap")); } }
	}

	public class TerrainTileService
	{
		XmlNode node;

		public TerrainTileService(XmlNode node)
		{
			this.node = node;
		}

		public SchemaString ServerUrl { get { return new SchemaString(Elements.Text(node, "ServerUrl")); } }
		public SchemaString DataSetName { get { return new SchemaString(Elements.Text(node, "DataSetName")); } }
		public SchemaDecimal LevelZeroTileSizeDegrees { get { return new SchemaDecimal(Elements.Text(node, "LevelZeroTileSizeDegrees")); } }
		public SchemaInt NumberLevels { get { return new SchemaInt(Elements.Text(node, "NumberLevels")); } }
		public SchemaInt SamplesPerTile { get { return new SchemaInt(Elements.Text(node, "SamplesPerTile")); } }
		public SchemaString FileExtension { get { return new SchemaString(Elements.Text(node, "FileExtension")); } }
	}
}
