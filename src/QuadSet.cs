using System.Collections;
using Microsoft.DirectX.Direct3D;
using WorldWind;
using Microsoft.DirectX;



namespace ALRITRA
{
	/// <summary>
    /// Group of quad tiles for a raw data shape file
	/// </summary>
	public class QuadSet
	{
		/// <summary>
		/// Replaced wholesale by Reset, so nothing should keep a reference to the old root across a
		/// reset.
		/// </summary>
		QuadTile _rootTile;
		double _layerRadius;
		WorldWind.World _parentWorld;

		bool isInitialized;
		protected double m_maximumDistanceSq;

		// Initialization hook used to fill the quad set with points
		InitializeQuadSetDelegate _initDelegate;

		/// <summary>
		/// Also serves as the display text through ToString.
		/// </summary>
		public string _name;//Name from the Waypoint file must be a unique name
		public override string ToString()
		{
			return _name;
		}

		/// <summary>
		/// Create a quad set whose axis aligned bounding boxes are above the earths
		/// surface at center
		/// </summary>
		/// <param name="initDelegate">Hook to initialize and load the quadset from a local file</param>
		/// <param name="name">Name of the data object</param>
		/// <param name="parentWorld">The World WorldWind</param>
		/// <param name="distanceAboveSurface">Distance above terrain in meters</param>
		/// <param name="maximumDisplayAltitude">Maximum distance to display</param>
		public QuadSet(InitializeQuadSetDelegate initDelegate,  string name, WorldWind.World parentWorld, double distanceAboveSurface, double maximumDisplayAltitude)
		{
			//Init Name and Draw hook
			_name = name;
			_initDelegate =initDelegate;
			
			_parentWorld = parentWorld;

			_layerRadius = _parentWorld.EquatorialRadius + distanceAboveSurface; 
			// Stored squared so tiles compare against squared camera distance without a square
			// root.
			m_maximumDistanceSq = maximumDisplayAltitude*maximumDisplayAltitude;

			// The root tile covers the whole globe; children halve it on each split.
			_rootTile = new QuadTile(-90, +90, -180, 180, 0, _layerRadius, m_maximumDistanceSq);

			// Replaces the root tile that was just built, so the constructor leaves a fresh, empty
			// tree.
			Reset(); //Clear No Data Flag
			
			isInitialized = false; // Scan file to load data at first update cycle

		}
		public void Reset()
		{
			_rootTile = new QuadTile(-90, +90, -180, 180, 0, _layerRadius,m_maximumDistanceSq);
		}

		public void ReloadData()
		{
			// Only marks the data stale; the tree is not cleared here, so the delegate should call
			// Reset before adding again or points will be duplicated.
			isInitialized=false;
		}
		public void Add(PointEntry P)
		{
			_rootTile.AddPointEntry(P);
		}

		public void Dump()
		{
			_rootTile.Dump();
		}

		public void Initialize(DrawArgs drawArgs)
		{
			//Fill this quadset with points from the data input stream
			_initDelegate(this);

			// Set only after the delegate returns; if the delegate throws, loading is retried on
			// the next update.
			isInitialized = true;
		}

		/// <summary>
		/// Do the needed Level Of Detained point culling and forward the list of points
		/// to the per layer draw routine.
		/// </summary>
		/// <param name="drawArgs"></param>
		/// 
		public void Update(DrawArgs drawArgs, ArrayList tempPointEntries, double south, double north, double west, double east)
		{
			// Any exception from loading or culling is swallowed, and that frame adds nothing to
			// the output list.
			try
			{
// Large Amounts of Data for Global Files - Load only when requested
				if (!isInitialized)
				{
					Initialize(drawArgs);
				}

				// Appends to the caller's list and never clears it, so the caller must empty it
				// between frames.
				_rootTile.Update(drawArgs, tempPointEntries, south, north, west, east);
			}
			catch
			{
			}
		}
	}
}
