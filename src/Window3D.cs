/*
 * Shows a dockable window with a 3D globe above a read-only flight data grid. On load it reads
 * Config\Earth.xml, builds the world (cache, terrain accessor, one layer list per layer-set XML
 * file) and walks the finished layer tree to fill the "Map Source" menu. It then places the
 * aircraft mesh, initializes Elevation and AvDb from the new world, starts a background download
 * thread and waits for the splash screen to finish. Mouse, drag, key and context-menu events on
 * the globe are passed on to AvDb and the main form. Changing vertical exaggeration rebuilds the
 * elevation data, waypoints and quad data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Microsoft.DirectX;
using LayerSet;
using WorldWind;

namespace ALRITRA
{
	/// <summary>
	/// Dockable panel for the globe and flight grid. The constructor needs the main form and its
	/// tools menu, and most setup runs in the Load handler.
	/// </summary>
	public class Window3D : WeifenLuo.WinFormsUI.Docking.DockContent
	{
		/// <summary>
		/// Created by InitializeComponent with no world. OpenWorld gives it a world, cache and
		/// layers during Load.
		/// </summary>
		public WorldWind.WorldWindow worldWindow;
		/// <summary>
		/// Static settings that OpenWorld reads for cache size, cache path, cleanup interval and
		/// the config path used to resolve relative layer directories.
		/// </summary>
		public static WorldWindSettings Settings = new WorldWind.WorldWindSettings();
		/// <summary>
		/// Descriptor of the loaded world. OpenWorld sets it before building the terrain accessor
		/// because getTerrainAccessorFromXML reads its name. Elevation.Init reads its equatorial
		/// radius.
		/// </summary>
		private WorldXmlDescriptor.WorldType currentWorld;

		private TreeNode[] layerTreeNodes;

		public const string Release = "3D VFR version 1.00";
		/// <summary>
		/// Aircraft mesh added to the world during Load. It is public so other code can move it.
		/// </summary>
		public MeshObject glider;

		private Form1 _mf;
		/// <summary>
		/// The "Map Source" submenu found in the constructor. FindMenuItem returns null when the
		/// tools menu has no such item, and the layer menu code uses this field without checking,
		/// so that item must exist.
		/// </summary>
		private ToolStripMenuItem _menuMap;
		/// <summary>
		/// The "High Resolution Imagery" list. Its children are shown one at a time through the Map
		/// Source menu.
		/// </summary>
		private WorldWind.Renderable.RenderableObjectList _rolLayers;
		private Fonts3D _fonts;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenuStrip contextMenuAddWaypoint;
		private System.Windows.Forms.ToolStripMenuItem addWaypointHereMenuItem;
		public System.Windows.Forms.DataGridView flightGridView;
		public System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Flight;
		private System.Windows.Forms.DataGridViewTextBoxColumn CN;
		private System.Windows.Forms.DataGridViewTextBoxColumn Time;
		private System.Windows.Forms.DataGridViewTextBoxColumn Altitude;
		private System.Windows.Forms.DataGridViewTextBoxColumn Vario;
		private System.Windows.Forms.DataGridViewTextBoxColumn GroundSpeed;
		private System.Windows.Forms.DataGridViewTextBoxColumn Dir;
		private System.Windows.Forms.DataGridViewTextBoxColumn dt;
		private System.Windows.Forms.DataGridViewTextBoxColumn dH;
		private System.Windows.Forms.DataGridViewTextBoxColumn AVario;
		private System.Windows.Forms.DataGridViewTextBoxColumn AGsp;
		private System.Windows.Forms.DataGridViewTextBoxColumn Distance;
		private System.Windows.Forms.DataGridViewTextBoxColumn LD;


		/// <summary>
		/// Returns null until OpenWorld has run in Load.
		/// </summary>
		public WorldWind.World GetWorld()
		{
			return worldWindow.CurrentWorld;
		}

		/// <summary>
		/// Checks only the direct children of parent, compares text exactly and returns the first
		/// match. The cast expects that match to be a menu item.
		/// </summary>
		private ToolStripMenuItem FindMenuItem(string searchText, ToolStripMenuItem parent)
		{
			foreach (ToolStripItem test in parent.DropDownItems)
			{
				if (test.Text == searchText)
					return (ToolStripMenuItem) test;
			}
			return null;
		}

		/// <summary>
		/// Looks up the Map Source submenu before building the controls, so the menu exists before
		/// Load adds entries to it.
		/// </summary>
		public Window3D(Form1 mf, ToolStripMenuItem menuTools)
		{
			_mf = mf;
			_menuMap = FindMenuItem("Map Source", menuTools);

			// Any failure while creating the controls is reported as a video driver problem, and
			// the application is asked to exit.
			try
			{
				this.InitializeComponent();
			}
			catch
			{
				MessageBox.Show("Please get newest DirectX driver for your video card", "3D Engine Initialization Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
			}

			this.AllowDrop = true;
		}

		/// <summary>
		/// Makes the Map Source entries behave like radio buttons: every entry is unchecked and
		/// then the clicked one is checked. Every child of the imagery list is switched off, then
		/// only the layer stored in the clicked item's Tag is switched on. Every entry in the
		/// submenu must be a menu item.
		/// </summary>
		private void menuItemLayerChange(object sender, EventArgs e)
		{
			foreach (ToolStripItem t in _menuMap.DropDownItems)
				((ToolStripMenuItem)t).Checked = false;

			ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
			menuItem.Checked = true;
			WorldWind.Renderable.RenderableObject ro = (WorldWind.Renderable.RenderableObject) menuItem.Tag;
			_rolLayers.TurnOffAllChildren();
			ro.IsOn = true;
		}

		/// <summary>
		/// Walks the layer tree depth first from one node. It records the placenames layer and
		/// builds one menu entry per imagery child.
		/// </summary>
		private void AddLayerMenuButtons(WorldWind.WorldWindow ww, WorldWind.Renderable.RenderableObject ro)
		{
			// The name match is case-sensitive, unlike the uppercase check in
			// getRenderableObjectListFromLayerSet.
			if(ro.Name == "Placenames")
			{
				Form1.wpConfig.Misc.roPlacenames = ro;
				// Assigning the property to itself runs its setter again, now that roPlacenames
				// points at the layer.
				Form1.wpConfig.Misc.ShowPlacenames = Form1.wpConfig.Misc.ShowPlacenames;
			}

			// The exact type test means an Icons list with this name would not match, since Icons
			// is a subclass of RenderableObjectList.
			if (ro.Name == "High Resolution Imagery" && ro.GetType() == typeof(WorldWind.Renderable.RenderableObjectList))
			{
				_rolLayers = (WorldWind.Renderable.RenderableObjectList) ro;
				List <ToolStripMenuItem> list = new List<ToolStripMenuItem>();
				ToolStripMenuItem tsmItem;

				foreach (WorldWind.Renderable.RenderableObject r in _rolLayers.ChildObjects)
				{
					// Each entry keeps its layer in Tag for menuItemLayerChange. The entry starts
					// checked only if the layer is already on.
					tsmItem = new ToolStripMenuItem(r.Name, null, new EventHandler(menuItemLayerChange));
					tsmItem.Tag = r;
					tsmItem.CheckOnClick = true;
					if(r.IsOn)
						tsmItem.Checked = true;
					list.Add(tsmItem);
				}
				// New entries are appended after any items the submenu already holds.
				_menuMap.DropDownItems.AddRange(list.ToArray());
			}

			// Only plain RenderableObjectList nodes are descended, so children of Icons lists are
			// never visited.
			if (ro.GetType() == typeof(WorldWind.Renderable.RenderableObjectList))
			{
				WorldWind.Renderable.RenderableObjectList rolChild = (WorldWind.Renderable.RenderableObjectList) ro;
				foreach (WorldWind.Renderable.RenderableObject r in rolChild.ChildObjects)
				{
					AddLayerMenuButtons(ww, r);
				}
			}
		}

		/// <summary>
		/// Runs the startup order that later steps depend on. The world is opened first, then menus
		/// are built from its layers, then the aircraft and AvDb are set up, and finally downloads
		/// start.
		/// </summary>
		private void Window3D_Load(object sender, EventArgs e)
		{
            // Lets pending window messages run before the long setup. Program.TSpan records the
            // time elapsed since program start.
            Application.DoEvents();
            Program.TSpan = DateTime.Now - Program.DTStart;

			WorldXmlDescriptor.WorldXmlDescriptorDoc worldDescriptor = new WorldXmlDescriptor.WorldXmlDescriptorDoc();
			// Earth.xml is resolved relative to the executable directory.
			string earthDescriptor = System.IO.Path.Combine(Form1.ExePath, "Config\\Earth.xml");
			try
			{
				// Any exception while parsing the descriptor or opening the world is reported as a
				// missing file. The return stops the rest of Load from running against a world
				// that was never built.
				WorldXmlDescriptor.WorldType worldType = new WorldXmlDescriptor.WorldType(worldDescriptor.Load(earthDescriptor));
				this.OpenWorld(worldType);
			}
			catch (System.Exception)
			{
				MessageBox.Show(string.Format("File {0} is missing, reinstall the program", earthDescriptor));
				Application.Exit();
				return;
			}

			// Runs after OpenWorld so the layer sets loaded from XML are already in the tree.
			foreach (WorldWind.Renderable.RenderableObject ro in worldWindow.CurrentWorld.RenderableObjects.ChildObjects)
			{
				AddLayerMenuButtons(worldWindow, ro);
			}

			string planeFile = System.IO.Path.Combine(Form1.ExePath, "Model\\airplane2.x");

			// Column 1 is named "Glider" in the designer and is renamed here at runtime.
			flightGridView.Columns[1].HeaderText = "Aircraft";

			double alt = 80000;

			// The mesh scale comes from the user configuration. Start latitude and longitude come
			// from application settings, at altitude alt with zero rotation.
			glider = new MeshObject("Plane", planeFile, worldWindow.CurrentWorld,
				worldWindow.DrawArgs, Form1.wpConfig.Glider.Scale);
			glider.SetPosition(ALRITRA.Properties.Settings.Default.StartLatitude,
				ALRITRA.Properties.Settings.Default.StartLongitude, 
				alt, 0, 0, 0, false);
			// The yaw, pitch and roll offsets from application settings are applied on top of any
			// later orientation.
			glider.SetOffset(ALRITRA.Properties.Settings.Default.GliderOffsetYaw,
				ALRITRA.Properties.Settings.Default.GliderOffsetPitch,
				ALRITRA.Properties.Settings.Default.GliderOffsetRoll);
			worldWindow.CurrentWorld.RenderableObjects.Add(glider);
			// The camera starts free instead of following the aircraft.
			worldWindow.DrawArgs.WorldCamera.CameraOnGlider = false;
			worldWindow.ShowMenuBar(false);

			_fonts = new Fonts3D(worldWindow.DrawArgs);


			// Needs currentWorld, which OpenWorld set, for the equatorial radius.
			Elevation.Init(WorldWind.World.Settings.VerticalExaggeration, currentWorld.EquatorialRadius.Value, worldWindow.CurrentWorld.TerrainAccessor);
			AvDb.Init(GetWorld(), 10, worldWindow.DrawArgs);
			// Sets the waypoint altitude to the world radius plus 2000 times the exaggeration.
			// With radius R and exaggeration 3 this gives R + 6000. The value is read from
			// AvDb.currentWorld, so AvDb.Init must run first.
			CWaypoint.m_Altitude = (float)(AvDb.currentWorld.EquatorialRadius + WorldWind.World.Settings.VerticalExaggeration * 2000f);

			// Loaded after AvDb.Init and Elevation.Init so waypoint heights use both.
			AvDb.LoadUserWaypointFiles();

            WebFiles wf = new WebFiles (_mf);

			// Setup downloads run on their own thread. IsBackground keeps that thread from holding
			// the process open at exit.
			Thread threadDownloadMaps = new Thread(new ThreadStart(wf.DownloadSetupFiles));
            threadDownloadMaps.Name = "DownloadSetupFiles";
            threadDownloadMaps.IsBackground = true;
			threadDownloadMaps.Start();
			// Blocks the UI thread, polling every 50 ms, until the splash screen reports that it
			// is done.
			while(_mf.splashScreen.IsDone == false)
				System.Threading.Thread.Sleep(50);

            // Updated again so the timing includes the whole load.
            Program.TSpan = DateTime.Now - Program.DTStart;
		}

		/// <summary>
		/// Applies a new vertical exaggeration. The value is stored in the configuration, and
		/// Elevation.Init runs with it first. Waypoint files, flight logs, tasks and the quad data
		/// are then rebuilt, and a redraw is forced. Key presses 0–8 call this.
		/// </summary>
		public void OnVerticalExagerationChange(float vertEx)
		{
			Form1.wpConfig.Misc.VerticalExaggeration = vertEx;

			Elevation.Init(vertEx, currentWorld.EquatorialRadius.Value, worldWindow.CurrentWorld.TerrainAccessor);

			AvDb.LoadUserWaypointFiles();

			Program.mf.logManager.OnVerticalExagerationChange();
            Form1.browserTasks.OnVerticalExagerationChange();

			// Reset and ReloadData run together under the lock shared by any other code that locks
			// quadSet.
			lock(AvDb.quadSet)
			{
				AvDb.quadSet.Reset();
				AvDb.quadSet.ReloadData();
			}

			// Makes the next render rebuild its geometry instead of reusing cached state.
			AvDb.renderObject.fForceUpdate = true;


		}

		/// <summary>
		/// Replaces the current world with one built from the descriptor. Any old world is
		/// disposed, the cache and terrain accessor are set up, then every layer-set XML file is
		/// loaded into it.
		/// </summary>
		private void OpenWorld(WorldXmlDescriptor.WorldType worldDescriptor)
		{
			if (worldWindow.CurrentWorld != null)
				worldWindow.CurrentWorld.Dispose();			

			// Must be set before getTerrainAccessorFromXML, which builds its cache path from
			// currentWorld.Name.
			this.currentWorld = worldDescriptor;

			// Both values are cast to long before multiplying so large megabyte counts do not
			// overflow int. The clean size is three quarters of the full size. For example, 100 MB
			// gives 104857600 and 78643200 bytes.
			long cacheSize = (long)Settings.CacheSizeMegaBytes*1024L*1024L;
			long cacheCleanSize = (long)Settings.CacheSizeMegaBytes*768L*1024L;



			// The cache constructor takes the clean threshold before the full size.
			worldWindow.Cache = new WorldWind.Cache(
				Settings.CachePath,
				cacheCleanSize,
				cacheSize,
				Settings.CacheCleanupInterval,
				Settings.TotalRunTime);

			// Stays null when the descriptor has no terrain accessor, and
			// getTerrainAccessorFromXML can also return null. The world is then built without
			// terrain.
			WorldWind.Terrain.TerrainAccessor terrainAccessor = null;

			if (worldDescriptor.HasTerrainAccessor())
			{
				terrainAccessor = getTerrainAccessorFromXML(worldDescriptor.TerrainAccessor);
			}

			// The world sits at the origin with a zero quaternion. Its data cache folder is the
			// cache directory plus the world name.
			WorldWind.World world = new WorldWind.World(
				worldDescriptor.Name.Value,
				new Vector3(0, 0, 0),
				new Quaternion(0, 0, 0, 0),
				(float)worldDescriptor.EquatorialRadius.Value,
				System.IO.Path.Combine(worldWindow.Cache.CacheDirectory, worldDescriptor.Name.Value),
				terrainAccessor);
			// Assigned before the layer sets load because their layers are built against
			// worldWindow.CurrentWorld and its terrain accessor.
			worldWindow.CurrentWorld = world;

			if (currentWorld.HasLayerDirectory())
			{
				string layerSetDir = worldDescriptor.LayerDirectory.Value;
				// A directory with neither ':' nor '//' is treated as relative to the config path.
				// For example, "Earth" becomes ConfigPath\Earth, while "C:\Layers" is kept as it
				// is.
				if ((worldDescriptor.LayerDirectory.Value.IndexOf(":") < 0) &&
					(worldDescriptor.LayerDirectory.Value.IndexOf(@"//") < 0))
				{
					layerSetDir = System.IO.Path.Combine(Settings.ConfigPath, layerSetDir);
				}

				ArrayList layerTreeList = new ArrayList();

				// Each XML file becomes one top-level layer list. A file that fails to parse or
				// build is reported on the splash screen and skipped, and the remaining files
				// still load.
				foreach (string s in Directory.GetFiles(layerSetDir, "*.xml"))
				{
					try
					{
						LayerSet.LayerSetDoc layerSetDoc = new LayerSet.LayerSetDoc();

						LayerSet.Type_LayerSet layerSet = new LayerSet.Type_LayerSet(layerSetDoc.Load(s));

						WorldWind.Renderable.RenderableObject roList = getRenderableObjectListFromLayerSet(worldWindow.CurrentWorld, layerSet, s);

						world.RenderableObjects.Add(roList);
					}
					catch (System.Exception caught)
					{
						_mf.splashScreen.SetError(String.Format(System.Globalization.CultureInfo.CurrentCulture,
							"The file '{0}' is invalid: {1}", Path.GetFileName(s), caught.Message));
					}
				}
				layerTreeNodes = (TreeNode[])layerTreeList.ToArray(typeof(TreeNode));
			}
		}


		/// <summary>
		/// Builds a terrain accessor for one bounding box. Higher-resolution subsets are built
		/// first by recursion and passed in. A WMS source is used if present, otherwise a tile
		/// service. Null is returned when neither is defined.
		/// </summary>
		private WorldWind.Terrain.TerrainAccessor getTerrainAccessorFromXML(WorldXmlDescriptor.TerrainAccessor curTerrainAccessorType)
		{
			double east = curTerrainAccessorType.LatLonBoundingBox.East.Value.DoubleValue();
			double west = curTerrainAccessorType.LatLonBoundingBox.West.Value.DoubleValue();
			double north = curTerrainAccessorType.LatLonBoundingBox.North.Value.DoubleValue();
			double south = curTerrainAccessorType.LatLonBoundingBox.South.Value.DoubleValue();

			WorldWind.Terrain.TerrainAccessor[] higherResTerrainAccessors = null;
			if (curTerrainAccessorType.HasHigherResolutionSubsets())
			{
				// The array has exactly one slot per subset, filled in order, so subset i of the
				// XML is element i.
				higherResTerrainAccessors = new WorldWind.Terrain.TerrainAccessor[curTerrainAccessorType.HigherResolutionSubsetsCount];
				for (int i = 0; i < curTerrainAccessorType.HigherResolutionSubsetsCount; i++)
				{
					higherResTerrainAccessors[i] = getTerrainAccessorFromXML(curTerrainAccessorType.GetHigherResolutionSubsetsAt(i));
				}
			}

			if (curTerrainAccessorType.HasDownloadableWMSSet())
			{
				// This is a downloadable WMS layer.  Get the data and cache
				WorldWind.Net.Wms.WMSLayerAccessor wmsAccessor = new WorldWind.Net.Wms.WMSLayerAccessor();
				// Copies the WMS connection settings. Username and password are set only when the
				// XML has them.
				wmsAccessor.ImageFormat = curTerrainAccessorType.DownloadableWMSSet.ImageFormat.Value;
				wmsAccessor.IsTransparent = curTerrainAccessorType.DownloadableWMSSet.UseTransparency.Value;
				wmsAccessor.ServerGetMapUrl = curTerrainAccessorType.DownloadableWMSSet.ServerGetMapUrl.Value;
				wmsAccessor.Version = curTerrainAccessorType.DownloadableWMSSet.Version.Value;
				wmsAccessor.WMSLayerName = curTerrainAccessorType.DownloadableWMSSet.WMSLayerName.Value;
				if (curTerrainAccessorType.DownloadableWMSSet.HasUsername())
				{
					wmsAccessor.Username = curTerrainAccessorType.DownloadableWMSSet.Username.Value;
				}
				if (curTerrainAccessorType.DownloadableWMSSet.HasPassword())
				{
					wmsAccessor.Password = curTerrainAccessorType.DownloadableWMSSet.Password.Value;
				}

				if (curTerrainAccessorType.DownloadableWMSSet.HasWMSLayerStyle())
				{
					wmsAccessor.WMSLayerStyle = curTerrainAccessorType.DownloadableWMSSet.WMSLayerStyle.Value;
				}
				else
				{
					// The style is set to an empty string when absent instead of being left unset.
					wmsAccessor.WMSLayerStyle = "";
				}

				// The overlap is set only when present, otherwise the accessor keeps its own
				// default.
				if (curTerrainAccessorType.DownloadableWMSSet.HasBoundingBoxOverlap())
				{
					wmsAccessor.BoundingBoxOverlap = curTerrainAccessorType.DownloadableWMSSet.BoundingBoxOverlap.DoubleValue();
				}

				return new WorldWind.Terrain.TerrainAccessor(curTerrainAccessorType.Name.Value
					, west
					, south
					, east
					, north
					, wmsAccessor
					, higherResTerrainAccessors);
			}
			else if (curTerrainAccessorType.HasTerrainTileService())
			{
				string serverURL = curTerrainAccessorType.TerrainTileService.ServerUrl.Value;
				double levelZeroSizeDegrees = curTerrainAccessorType.TerrainTileService.LevelZeroTileSizeDegrees.DoubleValue();
				int numLevels = curTerrainAccessorType.TerrainTileService.NumberLevels.Value;
				int samplesPerTile = curTerrainAccessorType.TerrainTileService.SamplesPerTile.Value;
				string extension = curTerrainAccessorType.TerrainTileService.FileExtension.Value;

				// Data format is fixed as Bil with no compression. Tiles are cached under
				// CacheDirectory\<world name>\TerrainAccessor\<accessor name>.
				WorldWind.Terrain.TerrainTileService terrainService = new WorldWind.Terrain.TerrainTileService(serverURL
					, curTerrainAccessorType.TerrainTileService.DataSetName.Value
					, levelZeroSizeDegrees
					, samplesPerTile
					, WorldWind.Terrain.TerrainDataFormat.Bil
					, extension
					, numLevels
					, WorldWind.Terrain.CompressionType.None
					, System.IO.Path.Combine(worldWindow.Cache.CacheDirectory, System.IO.Path.Combine(System.IO.Path.Combine(currentWorld.Name.Value, "TerrainAccessor"), curTerrainAccessorType.Name.Value)));

				return new WorldWind.Terrain.TerrainAccessor(curTerrainAccessorType.Name.Value
					, west
					, south
					, east
					, north
					, terrainService
					, higherResTerrainAccessors);
			}

			// Otherwise there was none to return        
			return null;
		}



		/// <summary>
		/// Turns one layer set into a renderable list. Children are added in this order: image
		/// layers, quad tile sets, path lists, shape layers, icons, placename sets and nested layer
		/// sets. Nested sets are built by recursion.
		/// </summary>
		private WorldWind.Renderable.RenderableObject getRenderableObjectListFromLayerSet(WorldWind.World curWorld, LayerSet.Type_LayerSet curLayerSet, string layerSetFile)
		{
			WorldWind.Renderable.RenderableObjectList roList = null;
			// An Icons list is created when the set has icons so the later cast to Icons succeeds.
			if (curLayerSet.HasIcon())
				roList = new WorldWind.Renderable.Icons(curLayerSet.Name.Value);
			else
				roList = new WorldWind.Renderable.RenderableObjectList(curLayerSet.Name.Value);

			if (curLayerSet.HasShowOnlyOneLayer())
			{
				roList.ShowOnlyOneLayer = curLayerSet.ShowOnlyOneLayer.Value;
			}

			// Compared in upper case, so any capitalization of "placenames" gets the placename
			// render priority.
			if (curLayerSet.Name.ToString().ToUpper() == "PLACENAMES")
			{
				roList.RenderPriority = WorldWind.Renderable.RenderPriority.Placenames;
			}

			if (curLayerSet.HasExtendedInformation() && curLayerSet.ExtendedInformation.HasToolBarImage())
			{
				roList.MetaData.Add("ToolBarImagePath", curLayerSet.ExtendedInformation.ToolBarImage.Value);
			}

			if (curLayerSet.HasImageLayer())
			{
				for (int i = 0; i < curLayerSet.ImageLayerCount; i++)
				{
					LayerSet.Type_ImageLayer curImageLayerType = curLayerSet.GetImageLayerAt(i);

					string path = null;
					string url = null;
					if (curImageLayerType.TexturePath.Value.ToLower().StartsWith("http://"))
					{
						url = curImageLayerType.TexturePath.Value;
					}
					else
					{
						path = curImageLayerType.TexturePath.Value;
						if (!System.IO.Path.IsPathRooted(path))
						{
							path = System.IO.Path.Combine(Form1.ExePath, path);
						}
					}

					// The layer radius is the world radius plus the distance above the surface.
					// Opacity is cast to a byte, and the terrain accessor is passed only for
					// terrain-mapped layers.
					WorldWind.Renderable.ImageLayer curImageLayer = new WorldWind.Renderable.ImageLayer(curImageLayerType.Name.Value
						, curWorld.Position
						, (float)curWorld.EquatorialRadius + (float)curImageLayerType.DistanceAboveSurface.Value
						, path
						, (float)curImageLayerType.BoundingBox.South.Value2.DoubleValue()
						, (float)curImageLayerType.BoundingBox.North.Value2.DoubleValue()
						, (float)curImageLayerType.BoundingBox.West.Value2.DoubleValue()
						, (float)curImageLayerType.BoundingBox.East.Value2.DoubleValue()
						, (byte)(curImageLayerType.Opacity.Value)
						, (curImageLayerType.TerrainMapped.Value) ? curWorld.TerrainAccessor : null);
					curImageLayer.ImageUrl = url;
					curImageLayer.IsOn = curImageLayerType.ShowAtStartup.Value;
					if (curImageLayerType.HasLegendImagePath())
					{
						curImageLayer.LegendImagePath = curImageLayerType.LegendImagePath.Value;
					}

					if (curImageLayerType.HasExtendedInformation() && curImageLayerType.ExtendedInformation.HasToolBarImage())
					{
						curImageLayer.MetaData.Add("ToolBarImagePath", System.IO.Path.Combine(Form1.ExePath, curImageLayerType.ExtendedInformation.ToolBarImage.Value));
					}

					roList.Add(curImageLayer);
				}
			}


			if (curLayerSet.HasQuadTileSet())
			{
				for (int i = 0; i < curLayerSet.QuadTileSetCount; i++)
				{
					LayerSet.Type_QuadTileSet2 curQTSType = curLayerSet.GetQuadTileSetAt(i);

					// Now create the image accessor

					// Permanant file cache
					string permanantDirectory = null;
					// A directory with ':' after its first character is kept as absolute. Any
					// other value is joined to the executable directory with a backslash, so
					// "Tiles\Sat" becomes ExePath\Tiles\Sat. The value stays null when the XML has
					// none.
					if (curQTSType.ImageAccessor.HasPermanantDirectory())
					{
						if (curQTSType.ImageAccessor.PermanantDirectory.Value.IndexOf(":") > 0)
						{
							permanantDirectory = curQTSType.ImageAccessor.PermanantDirectory.Value;
						}
						else
						{
							permanantDirectory = Form1.ExePath + "\\" + curQTSType.ImageAccessor.PermanantDirectory.Value;
						}
					}

					// Downloaded tiles for this set go under CacheDirectory\<world>\<list
					// name>\<tile set name>.
					string worldDataCache = System.IO.Path.Combine(worldWindow.Cache.CacheDirectory,
						System.IO.Path.Combine(curWorld.Name,
						System.IO.Path.Combine(roList.Name,
						curQTSType.Name.Value)));

					WorldWind.ImageAccessor imageAccessor = null;
					// The image source is the first one present: WMS, then tile service, then
					// duplicate tile path. With none of them the accessor reads only local and
					// cached tiles.
					if (curQTSType.ImageAccessor.HasWMSAccessor())
					{
						WorldWind.Net.Wms.WMSLayerAccessor wmsAccessor = null;

						wmsAccessor = new WorldWind.Net.Wms.WMSLayerAccessor();
						wmsAccessor.ImageFormat = curQTSType.ImageAccessor.WMSAccessor.ImageFormat.Value;
						wmsAccessor.IsTransparent = curQTSType.ImageAccessor.WMSAccessor.UseTransparency.Value;
						wmsAccessor.ServerGetMapUrl = curQTSType.ImageAccessor.WMSAccessor.ServerGetMapUrl.Value;
						wmsAccessor.Version = curQTSType.ImageAccessor.WMSAccessor.Version.Value;
						wmsAccessor.WMSLayerName = curQTSType.ImageAccessor.WMSAccessor.WMSLayerName.Value;
						if (curQTSType.ImageAccessor.WMSAccessor.HasUsername())
						{
							wmsAccessor.Username = curQTSType.ImageAccessor.WMSAccessor.Username.Value;
						}
						if (curQTSType.ImageAccessor.WMSAccessor.HasPassword())
						{
							wmsAccessor.Password = curQTSType.ImageAccessor.WMSAccessor.Password.Value;
						}

						if (curQTSType.ImageAccessor.WMSAccessor.HasWMSLayerStyle())
						{
							wmsAccessor.WMSLayerStyle = curQTSType.ImageAccessor.WMSAccessor.WMSLayerStyle.Value;
						}
						else
						{
							wmsAccessor.WMSLayerStyle = "";
						}

						if (curQTSType.ImageAccessor.WMSAccessor.HasServerLogoFilePath())
						{
							string serverLogoFilePath = System.IO.Path.Combine(Form1.ExePath, curQTSType.ImageAccessor.WMSAccessor.ServerLogoFilePath.Value);
							// The WMS logo is set only if the file exists. The tile-service branch
							// below passes its logo path without checking.
							if (System.IO.File.Exists(serverLogoFilePath))
							{
								wmsAccessor.LogoFilePath = serverLogoFilePath;
							}
						}

						imageAccessor = new WorldWind.ImageAccessor(permanantDirectory
							, curQTSType.ImageAccessor.TextureSizePixels.Value
							, curQTSType.ImageAccessor.LevelZeroTileSizeDegrees.DoubleValue()
							, curQTSType.ImageAccessor.NumberLevels.Value
							, curQTSType.ImageAccessor.ImageFileExtension.Value
							, worldDataCache
							, wmsAccessor);
					}
					else if (curQTSType.ImageAccessor.HasImageTileService())
					{
						string serverLogoFilePath = null;
						if (curQTSType.ImageAccessor.ImageTileService.HasServerLogoFilePath())
						{
							serverLogoFilePath = System.IO.Path.Combine(Form1.ExePath, curQTSType.ImageAccessor.ImageTileService.ServerLogoFilePath.Value);
						}
						WorldWind.ImageTileService imageService = new WorldWind.ImageTileService(curQTSType.ImageAccessor.ImageTileService.DataSetName.Value,
							curQTSType.ImageAccessor.ImageTileService.ServerUrl.Value,
							serverLogoFilePath);
						imageAccessor = new WorldWind.ImageAccessor(permanantDirectory
							, curQTSType.ImageAccessor.TextureSizePixels.Value
							, curQTSType.ImageAccessor.LevelZeroTileSizeDegrees.DoubleValue()
							, curQTSType.ImageAccessor.NumberLevels.Value
							, curQTSType.ImageAccessor.ImageFileExtension.Value
							, worldDataCache
							, imageService);
					}
					else if (curQTSType.ImageAccessor.HasDuplicateTilePath())
					{
						string duplicateTilePath = curQTSType.ImageAccessor.DuplicateTilePath.Value;
						if (!System.IO.Path.IsPathRooted(duplicateTilePath))
						{
							duplicateTilePath = System.IO.Path.Combine(Form1.ExePath, duplicateTilePath);
						}
						imageAccessor = new WorldWind.ImageAccessor(permanantDirectory
							, curQTSType.ImageAccessor.TextureSizePixels.Value
							, curQTSType.ImageAccessor.LevelZeroTileSizeDegrees.DoubleValue()
							, curQTSType.ImageAccessor.NumberLevels.Value
							, curQTSType.ImageAccessor.ImageFileExtension.Value
							, worldDataCache
							, duplicateTilePath);
					}
					else
					{
						imageAccessor = new WorldWind.ImageAccessor(permanantDirectory
							, curQTSType.ImageAccessor.TextureSizePixels.Value
							, curQTSType.ImageAccessor.LevelZeroTileSizeDegrees.DoubleValue()
							, curQTSType.ImageAccessor.NumberLevels.Value
							, curQTSType.ImageAccessor.ImageFileExtension.Value
							, worldDataCache);
					}

					WorldWind.Renderable.QuadTileSet qts = new WorldWind.Renderable.QuadTileSet(curQTSType.Name.Value
						, curWorld
						, curQTSType.DistanceAboveSurface.DoubleValue()
						, curQTSType.BoundingBox.North.Value2.DoubleValue()
						, curQTSType.BoundingBox.South.Value2.DoubleValue()
						, curQTSType.BoundingBox.West.Value2.DoubleValue()
						, curQTSType.BoundingBox.East.Value2.DoubleValue()
						, (curQTSType.TerrainMapped.Value) ? curWorld.TerrainAccessor : null
						, imageAccessor);
					if (curQTSType.ShowAtStartup.Value)
					{
						qts.IsOn = true;
					}
					else
					{
						qts.IsOn = false;
					}

					if (curQTSType.HasExtendedInformation() && curQTSType.ExtendedInformation.HasToolBarImage())
					{
						// The toolbar image is recorded only if the file exists. Exceptions from
						// building the path are swallowed so one bad entry does not stop the layer
						// set from loading.
						try
						{
							string ToolBarImagePath = System.IO.Path.Combine(Form1.ExePath, curQTSType.ExtendedInformation.ToolBarImage.Value);
							if (File.Exists(ToolBarImagePath))
								qts.MetaData.Add("ToolBarImagePath", ToolBarImagePath);
						}
						catch
						{
						}
					}
					roList.Add(qts);

				}
			}


			if (curLayerSet.HasPathList())
			{
				for (int i = 0; i < curLayerSet.PathListCount; i++)
				{
					LayerSet.Type_PathList2 curPathList = curLayerSet.GetPathListAt(i);

					// The paths directory is joined to the executable directory with "//". A named
					// Windows color takes priority over the RGB values.
					WorldWind.Renderable.PathList pl = new WorldWind.Renderable.PathList(
						curPathList.Name.Value,
						curWorld,
						curPathList.MinDisplayAltitude.DoubleValue(),
						curPathList.MaxDisplayAltitude.DoubleValue(),
						Form1.ExePath + "//" + curPathList.PathsDirectory.Value,
						curPathList.DistanceAboveSurface.DoubleValue(),
						curPathList.HasWinColorName() ? System.Drawing.Color.FromName(curPathList.WinColorName.Value) :
							System.Drawing.Color.FromArgb(curPathList.RGBColor.Red.Value
														, curPathList.RGBColor.Green.Value
														, curPathList.RGBColor.Blue.Value),
						curWorld.TerrainAccessor);
					pl.IsOn = curPathList.ShowAtStartup.Value;

					if (curPathList.HasExtendedInformation() && curPathList.ExtendedInformation.HasToolBarImage())
					{
						pl.MetaData.Add("ToolBarImagePath", System.IO.Path.Combine(Form1.ExePath, curPathList.ExtendedInformation.ToolBarImage.Value));
					}

					roList.Add(pl);
				}
			}

			if (curLayerSet.HasShapeFileLayer())
			{
				for (int i = 0; i < curLayerSet.ShapeFileLayerCount; i++)
				{
					LayerSet.Type_ShapeFileLayer2 curShapeFileList = curLayerSet.GetShapeFileLayerAt(i);

					// Each shape layer gets its own font, created from the layer's display-font
					// settings.
					Microsoft.DirectX.Direct3D.FontDescription fd = Window3D.GetLayerFontDescription(curShapeFileList.DisplayFont);
					Microsoft.DirectX.Direct3D.Font shapeDisplayFont = worldWindow.DrawArgs.CreateFont(fd);

					// As with paths, a named color wins over RGB. A missing scalar key becomes
					// null, and missing boundary and fill flags become false.
					WorldWind.Renderable.ShapeLayer sl = new WorldWind.Renderable.ShapeLayer(curShapeFileList.Name.Value,
						curWorld, curShapeFileList.DistanceAboveSurface.DoubleValue(),
						curShapeFileList.MasterFilePath.Value,
						curShapeFileList.MinimumViewAltitude.DoubleValue(),
						curShapeFileList.MaximumViewAltitude.DoubleValue(),
						shapeDisplayFont,
						!curShapeFileList.HasWinColorName() ? System.Drawing.Color.FromArgb(curShapeFileList.RGBColor.Red.Value
														, curShapeFileList.RGBColor.Green.Value
														, curShapeFileList.RGBColor.Blue.Value) :
							System.Drawing.Color.FromName(curShapeFileList.WinColorName.Value),
						curShapeFileList.HasScalarKey() ? curShapeFileList.ScalarKey.Value : null,
						curShapeFileList.HasShowBoundaries() ? curShapeFileList.ShowBoundaries.Value : false,
						curShapeFileList.HasShowFilledRegions() ? curShapeFileList.ShowFilledRegions.Value : false);

					// The startup flag is read with BoolValue here, while the other layer kinds
					// use Value.
					sl.IsOn = curShapeFileList.ShowAtStartup.BoolValue();

					if (curShapeFileList.HasExtendedInformation() && curShapeFileList.ExtendedInformation.HasToolBarImage())
					{
						sl.MetaData.Add("ToolBarImagePath", System.IO.Path.Combine(Form1.ExePath, curShapeFileList.ExtendedInformation.ToolBarImage.Value));
					}
					roList.Add(sl);
				}
			}

			if (curLayerSet.HasIcon())
			{
				WorldWind.Renderable.Icons icons = (WorldWind.Renderable.Icons)roList;
				for (int i = 0; i < curLayerSet.IconCount; i++)
				{
					LayerSet.Type_Icon curIconType = curLayerSet.GetIconAt(i);
					string texturePath = curIconType.TextureFilePath.Value;
					// An empty texture path stays empty. A relative one is resolved against the
					// executable directory.
					if (texturePath.Length > 0 && !System.IO.Path.IsPathRooted(texturePath))
						texturePath = System.IO.Path.Combine(Form1.ExePath, curIconType.TextureFilePath.Value);
					WorldWind.Renderable.Icon icon = new WorldWind.Renderable.Icon(curIconType.Name.Value, curIconType.HasDescription() ? curIconType.Description.Value : null,
						curIconType.Latitude.Value2.DoubleValue(), curIconType.Longitude.Value2.DoubleValue(),
						curIconType.DistanceAboveSurface.DoubleValue(),
						curWorld,
						texturePath,
						curIconType.IconWidthPixels.Value, curIconType.IconHeightPixels.Value,
						curIconType.HasClickableUrl() ? curIconType.ClickableUrl.Value : null);
					icon.IsOn = curIconType.ShowAtStartup.Value;
					if (curIconType.HasMaximumDisplayAltitude())
					{
						// The XML's display altitudes are stored in the icon's display distance
						// properties.
						icon.MaximumDisplayDistance = (float)curIconType.MaximumDisplayAltitude.Value;
					}
					if (curIconType.HasMinimumDisplayAltitude())
					{
						icon.MinimumDisplayDistance = (float)curIconType.MinimumDisplayAltitude.Value;
					}
					icons.Add(icon);
				}
			}

			if (curLayerSet.HasTiledPlacenameSet())
			{
				for (int i = 0; i < curLayerSet.TiledPlacenameSetCount; i++)
				{
					LayerSet.Type_TiledPlacenameSet2 curPlacenameSetType = curLayerSet.GetTiledPlacenameSetAt(i);

					// Only the font description is passed. The placename set receives it instead
					// of a created font, unlike the shape layers.
					Microsoft.DirectX.Direct3D.FontDescription fd = Window3D.GetLayerFontDescription(curPlacenameSetType.DisplayFont); ;

					WorldWind.Renderable.TiledPlacenameSet placenameSet =
						new WorldWind.Renderable.TiledPlacenameSet(curPlacenameSetType.Name.Value,
						curWorld,
						curPlacenameSetType.DistanceAboveSurface.DoubleValue(),
						curPlacenameSetType.MaximumDisplayAltitude.DoubleValue(),
						curPlacenameSetType.MinimumDisplayAltitude.DoubleValue(),
						Form1.ExePath + "\\" + curPlacenameSetType.PlacenameListFilePath.Value,
						fd,
						curPlacenameSetType.HasWinColorName() ? System.Drawing.Color.FromName(curPlacenameSetType.WinColorName.Value) :
							System.Drawing.Color.FromArgb(curPlacenameSetType.RGBColor.Red.Value,
														curPlacenameSetType.RGBColor.Green.Value,
														curPlacenameSetType.RGBColor.Blue.Value),
						curPlacenameSetType.HasIconFilePath() ? curPlacenameSetType.IconFilePath.Value : null);

					if (curPlacenameSetType.HasExtendedInformation() && curPlacenameSetType.ExtendedInformation.HasToolBarImage())
					{
						placenameSet.MetaData.Add("ToolBarImagePath", System.IO.Path.Combine(Form1.ExePath, curPlacenameSetType.ExtendedInformation.ToolBarImage.Value));
					}

					placenameSet.IsOn = curPlacenameSetType.ShowAtStartup.Value;

					roList.Add(placenameSet);
				}
			}

			if (curLayerSet.HasChildLayerSet())
			{
				for (int i = 0; i < curLayerSet.ChildLayerSetCount; i++)
				{
					LayerSet.Type_LayerSet curChildLayerSetType = curLayerSet.GetChildLayerSetAt(i);

					// Child sets are built against the same world and file, so nesting in the XML
					// becomes nesting in the tree.
					roList.Add(this.getRenderableObjectListFromLayerSet(curWorld, curChildLayerSetType, layerSetFile));
				}
			}

			// An empty list is always off, whatever ShowAtStartup says.
			if (roList.Count > 0)
			{
				roList.IsOn = curLayerSet.ShowAtStartup.Value;
			}
			else
			{
				roList.IsOn = false;
			}

			return roList;
		}


		/// <summary>
		/// Converts XML font settings to a Direct3D font description. Height is the size times 1.5,
		/// truncated, so size 10 gives 15 and size 9 gives 13. Italic and bold apply only when a
		/// style exists and the flag is present and true. Without a style the weight is normal and
		/// italic keeps its default.
		/// </summary>
		protected static
		Microsoft.DirectX.Direct3D.FontDescription GetLayerFontDescription(LayerSet.Type_DisplayFont2 displayFont)
		{
			Microsoft.DirectX.Direct3D.FontDescription fd =
				new Microsoft.DirectX.Direct3D.FontDescription();
			fd.FaceName = displayFont.Family.Value;
			fd.Height = (int)(displayFont.Size.Value * 1.5f);
			if (displayFont.HasStyle())
			{
				LayerSet.StyleType2 styleType = displayFont.Style;
				if (displayFont.Style.HasIsItalic() && styleType.IsItalic.Value)
				{
					fd.IsItalic = true;
				}
				else
				{
					fd.IsItalic = false;
				}

				if (displayFont.Style.HasIsBold() && styleType.IsBold.Value)
				{
					fd.Weight = Microsoft.DirectX.Direct3D.FontWeight.Bold;
				}
				else
				{
					fd.Weight = Microsoft.DirectX.Direct3D.FontWeight.Normal;
				}
			}
			else
			{
				fd.Weight = Microsoft.DirectX.Direct3D.FontWeight.Normal;
			}
			return fd;
		}

		/// <summary>
		/// Moves the camera over the center of the box at altitude 300000.
		/// </summary>
		private void EnsureVisible(BBox b)
		{
			COORDINATE c = b.Center();
			worldWindow.GotoLatLonAltitude(c.dLat, c.dLon, 300000);
		}

		private void Window3D_MouseClick(object sender, MouseEventArgs e)
		{
		}

		private void Window3D_Activated(object sender, EventArgs e)
		{
		}

		private void Window3D_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Disposes the globe control when the window closes.
			worldWindow.Dispose();			
		}

		/// <summary>
		/// Flight files dropped on the globe open as if dropped on the main window.
		/// </summary>
		private void worldWindow_DragDrop(object sender, DragEventArgs e)
		{
			// Only file drops are passed on to the main form. Airport and user waypoint drops are
			// accepted by DragOver but not handled here.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				_mf.Form1_DragDrop(sender, e);
		}

		private void worldWindow_DragOver(object sender, DragEventArgs e)
		{
			// Shows the copy cursor for files, airports and user waypoints, and refuses any other
			// data.
			if(e.Data.GetDataPresent(DataFormats.FileDrop) ||
				e.Data.GetDataPresent(typeof(CAirport)) ||
				e.Data.GetDataPresent(typeof(CUserWpt)))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Runs selection first so AvDb knows what is under the pointer. A draggable entry starts a
		/// drag. Otherwise the main form handles the click first, and AvDb gets any unhandled click
		/// except a right click, which is left to the context menu.
		/// </summary>
		private void worldWindow_MouseDown(object sender, MouseEventArgs e)
		{
			AvDb.renderObject.PerformSelectionAction(worldWindow.DrawArgs);

			Object dragEntry = AvDb.GetSelectedPointEntryDrag();
			if (dragEntry != null)
			{
				DoDragDrop(dragEntry, DragDropEffects.Copy);
			}
			else
			{
				if (!Program.mf.OnWindow3DMouseDown())
				{
					if (e.Button != MouseButtons.Right)
						AvDb.OnMouseDownNoSelection(e);
				}

			}
		}

		/// <summary>
		/// Callers turn the waypoint context menu on and off for the whole window by swapping
		/// ContextMenuStrip.
		/// </summary>
		internal void ContextMenuAddWaypoint()
		{
			this.ContextMenuStrip = contextMenuAddWaypoint;
		}

		internal void ContextMenuNone()
		{
			this.ContextMenuStrip = null;
		}

		/// <summary>
		/// Casts a picking ray at the last mouse position and exits if it misses the globe.
		/// Otherwise it creates a user waypoint there, with terrain elevation converted at 3.2808
		/// per unit and truncated. For example, 1000 gives 3280.
		/// </summary>
		private void addWaypointHereMenuItem_Click(object sender, EventArgs e)
		{
			WorldWind.Angle latitude, longitude;
			worldWindow.DrawArgs.WorldCamera.PickingRayIntersection(
				WorldWind.DrawArgs.LastMousePosition.X, WorldWind.DrawArgs.LastMousePosition.Y, out latitude, out longitude);
			if (WorldWind.Angle.IsNaN(latitude))
				return;

			double elevation = worldWindow.CurrentWorld.TerrainAccessor.GetElevationAt(latitude.Degrees, longitude.Degrees);
			AvDb.OnUserWaypointCreate(latitude.Degrees, longitude.Degrees, (int)(elevation * 3.2808));
		}

		private void worldWindow_MouseMove(object sender, MouseEventArgs e)
		{
			AvDb.OnMouseMove(e);
		}

		private void contextMenuAddWaypoint_Opening(object sender, CancelEventArgs e)
		{
			// The menu opens only if AvDb agrees, so it stays closed when no waypoint can be added
			// at that point.
			if(!AvDb.OnCreateWaypointHereOpening(sender, e))
				e.Cancel = true;
		}

		private void contextMenuAddWaypoint_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			AvDb.OnCreateWaypointHereClosing(sender, e);
		}

		private void worldWindow_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Keys '0' to '8' set the exaggeration to that digit, so '3' gives 3.
			if (e.KeyChar >= '0' && e.KeyChar < '9')
			{
				OnVerticalExagerationChange(e.KeyChar - '0');
			}
		}

		private void worldWindow_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// Opens the keyboard page of the help file and marks the request handled so it goes no
			// further.
			Help.ShowHelp(this, Program.HelpFile, "Getting Started\\Keyboard.htm");
	
			hlpevent.Handled = true;
		}

		private void Window3D_Resize(object sender, EventArgs e)
		{
			// The main form resizes the split between the globe and the grid.
			Program.mf.AdjustWindow3DSplitter();
		}

		private void flightGridView_SelectionChanged(object sender, EventArgs e)
		{
			// The log manager reacts to the newly selected flight row.
			Program.mf.logManager.OnRowSelectionChanged();
		}

		/// <summary>
		/// Disposes the designer components before the base class cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout: a horizontal split with the globe on top at 500 px and the grid
		/// below. The grid is read-only, single-select and without row headers, and its 13 columns
		/// are in display order. The waypoint context menu is attached to the globe, and all event
		/// handlers are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			this.worldWindow = new WorldWind.WorldWindow();
			this.contextMenuAddWaypoint = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addWaypointHereMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.flightGridView = new System.Windows.Forms.DataGridView();
			this.Flight = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.CN = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Time = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Altitude = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Vario = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.GroundSpeed = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Dir = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dt = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dH = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.AVario = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.AGsp = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Distance = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.LD = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.contextMenuAddWaypoint.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.flightGridView)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// worldWindow
			// 
			this.worldWindow.AllowDrop = true;
			this.worldWindow.Cache = null;
			this.worldWindow.Caption = "";
			this.worldWindow.ContextMenuStrip = this.contextMenuAddWaypoint;
			this.worldWindow.CurrentWorld = null;
			this.worldWindow.Dock = System.Windows.Forms.DockStyle.Fill;
			this.worldWindow.IsRenderDisabled = false;
			this.worldWindow.Location = new System.Drawing.Point(0, 0);
			this.worldWindow.Name = "worldWindow";
			this.worldWindow.ShowLayerManager = false;
			this.worldWindow.Size = new System.Drawing.Size(770, 500);
			this.worldWindow.TabIndex = 0;
			this.worldWindow.Text = "worldWindow";
			this.worldWindow.DragOver += new System.Windows.Forms.DragEventHandler(this.worldWindow_DragOver);
			this.worldWindow.DragDrop += new System.Windows.Forms.DragEventHandler(this.worldWindow_DragDrop);
			this.worldWindow.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.worldWindow_HelpRequested);
			this.worldWindow.MouseDown += new System.Windows.Forms.MouseEventHandler(this.worldWindow_MouseDown);
			this.worldWindow.MouseMove += new System.Windows.Forms.MouseEventHandler(this.worldWindow_MouseMove);
			this.worldWindow.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.worldWindow_KeyPress);
			// 
			// contextMenuAddWaypoint
			// 
			this.contextMenuAddWaypoint.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.addWaypointHereMenuItem});
			this.contextMenuAddWaypoint.Name = "contextMenuAddWaypoint";
			this.contextMenuAddWaypoint.Size = new System.Drawing.Size(180, 26);
			this.contextMenuAddWaypoint.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuAddWaypoint_Opening);
			this.contextMenuAddWaypoint.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.contextMenuAddWaypoint_Closing);
			// 
			// addWaypointHereMenuItem
			// 
			this.addWaypointHereMenuItem.Name = "addWaypointHereMenuItem";
			this.addWaypointHereMenuItem.Size = new System.Drawing.Size(179, 22);
			this.addWaypointHereMenuItem.Text = "Add Waypoint Here";
			this.addWaypointHereMenuItem.Click += new System.EventHandler(this.addWaypointHereMenuItem_Click);
			// 
			// flightGridView
			// 
			this.flightGridView.AllowUserToAddRows = false;
			this.flightGridView.AllowUserToDeleteRows = false;
			this.flightGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.flightGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.flightGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.flightGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.flightGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Flight,
			this.CN,
			this.Time,
			this.Altitude,
			this.Vario,
			this.GroundSpeed,
			this.Dir,
			this.dt,
			this.dH,
			this.AVario,
			this.AGsp,
			this.Distance,
			this.LD});
			this.flightGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flightGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.flightGridView.Location = new System.Drawing.Point(0, 0);
			this.flightGridView.MinimumSize = new System.Drawing.Size(0, 40);
			this.flightGridView.MultiSelect = false;
			this.flightGridView.Name = "flightGridView";
			this.flightGridView.ReadOnly = true;
			this.flightGridView.RowHeadersVisible = false;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.flightGridView.RowsDefaultCellStyle = dataGridViewCellStyle2;
			this.flightGridView.ShowEditingIcon = false;
			this.flightGridView.Size = new System.Drawing.Size(770, 98);
			this.flightGridView.TabIndex = 1;
			this.flightGridView.SelectionChanged += new System.EventHandler(this.flightGridView_SelectionChanged);
			// 
			// Flight
			// 
			this.Flight.HeaderText = "Flight";
			this.Flight.Name = "Flight";
			this.Flight.ReadOnly = true;
			// 
			// CN
			// 
			this.CN.HeaderText = "Glider";
			this.CN.Name = "CN";
			this.CN.ReadOnly = true;
			// 
			// Time
			// 
			this.Time.HeaderText = "Time";
			this.Time.Name = "Time";
			this.Time.ReadOnly = true;
			// 
			// Altitude
			// 
			this.Altitude.HeaderText = "Altitude";
			this.Altitude.Name = "Altitude";
			this.Altitude.ReadOnly = true;
			// 
			// Vario
			// 
			this.Vario.HeaderText = "Vario";
			this.Vario.Name = "Vario";
			this.Vario.ReadOnly = true;
			// 
			// GroundSpeed
			// 
			this.GroundSpeed.HeaderText = "Speed";
			this.GroundSpeed.Name = "GroundSpeed";
			this.GroundSpeed.ReadOnly = true;
			// 
			// Dir
			// 
			this.Dir.HeaderText = "Dir";
			this.Dir.Name = "Dir";
			this.Dir.ReadOnly = true;
			// 
			// dt
			// 
			this.dt.HeaderText = "dt";
			this.dt.Name = "dt";
			this.dt.ReadOnly = true;
			// 
			// dH
			// 
			this.dH.HeaderText = "dH";
			this.dH.Name = "dH";
			this.dH.ReadOnly = true;
			// 
			// AVario
			// 
			this.AVario.HeaderText = "AvgVario";
			this.AVario.Name = "AVario";
			this.AVario.ReadOnly = true;
			// 
			// AGsp
			// 
			this.AGsp.HeaderText = "AvgSpd";
			this.AGsp.Name = "AGsp";
			this.AGsp.ReadOnly = true;
			// 
			// Distance
			// 
			this.Distance.HeaderText = "Dist";
			this.Distance.Name = "Distance";
			this.Distance.ReadOnly = true;
			// 
			// LD
			// 
			this.LD.HeaderText = "L/D";
			this.LD.Name = "LD";
			this.LD.ReadOnly = true;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer1.Panel1.Controls.Add(this.worldWindow);
			this.splitContainer1.Panel2.Controls.Add(this.flightGridView);
			this.splitContainer1.Size = new System.Drawing.Size(770, 602);
			this.splitContainer1.SplitterDistance = 500;
			this.splitContainer1.TabIndex = 2;
			// 
			// Window3D
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(770, 602);
			this.Controls.Add(this.splitContainer1);
			this.HideOnClose = true;
			this.Name = "Window3D";
			this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Document;
			this.TabText = "Window 3D";
			this.Text = "Window3D";
			this.TopMost = true;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Window3D_FormClosed);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Window3D_MouseClick);
			this.Resize += new System.EventHandler(this.Window3D_Resize);
			this.Activated += new System.EventHandler(this.Window3D_Activated);
			this.Load += new System.EventHandler(this.Window3D_Load);
			this.contextMenuAddWaypoint.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.flightGridView)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

	}
}
