// Stands in for the World Wind globe engine's window (WorldWindow, DrawArgs). It draws nothing:
// it holds the world and the camera, and runs the frames in which the world's layers (flights,
// aviation database, tasks) update and "render" themselves.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using WorldWind.Camera;

namespace WorldWind
{
	/// <summary>
	/// What a frame hands to the layers: the device, the camera and the last mouse position.
	/// </summary>
	public class DrawArgs
	{
		public Device device;
		/// <summary>
		/// Null until the window has a world.
		/// </summary>
		public CameraBase WorldCamera;
		/// <summary>
		/// Pointer position in the window's pixels, stored before the window raises a mouse event.
		/// </summary>
		public static Point LastMousePosition;

		internal DrawArgs(Device device)
		{
			this.device = device;
		}

		public Microsoft.DirectX.Direct3D.Font CreateFont(FontDescription description)
		{
			return new Microsoft.DirectX.Direct3D.Font(device, description);
		}
	}

	public class WorldWindow : Control
	{
		/// <summary>
		/// Frames are run on idle. The timer's messages keep idle events coming while nothing else
		/// happens; it needs no handler.
		/// </summary>
		const int FrameIntervalMilliseconds = 40;

		DrawArgs drawArgs;
		World currentWorld;
		Cache cache;
		string caption;
		bool isRenderDisabled;
		bool showLayerManager;
		System.Windows.Forms.Timer frameTimer;

		public WorldWindow()
		{
			PresentParameters presentParams = new PresentParameters();
			presentParams.Windowed = true;
			presentParams.SwapEffect = SwapEffect.Discard;
			drawArgs = new DrawArgs(new Device(0, DeviceType.Hardware, this, CreateFlags.SoftwareVertexProcessing, presentParams));

			frameTimer = new System.Windows.Forms.Timer();
			frameTimer.Interval = FrameIntervalMilliseconds;
			frameTimer.Start();
		}

		public DrawArgs DrawArgs
		{
			get { return drawArgs; }
		}

		/// <summary>
		/// Setting a world gives the window a camera over that world.
		/// </summary>
		public World CurrentWorld
		{
			get { return currentWorld; }
			set
			{
				currentWorld = value;
				if (value != null)
					drawArgs.WorldCamera = new CameraBase(value.EquatorialRadius, this);
			}
		}

		public Cache Cache
		{
			get { return cache; }
			set { cache = value; }
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value; }
		}

		/// <summary>
		/// While true, no frames are run.
		/// </summary>
		public bool IsRenderDisabled
		{
			get { return isRenderDisabled; }
			set { isRenderDisabled = value; }
		}

		/// <summary>
		/// Kept only: there is no layer manager to show.
		/// </summary>
		public bool ShowLayerManager
		{
			get { return showLayerManager; }
			set { showLayerManager = value; }
		}

		/// <summary>
		/// There is no menu bar to show or hide.
		/// </summary>
		public void ShowMenuBar(bool show)
		{
		}

		/// <summary>
		/// Moves the camera straight to a latitude and longitude in degrees and an altitude in metres.
		/// </summary>
		public void GotoLatLonAltitude(double latitude, double longitude, double altitude)
		{
			drawArgs.WorldCamera.SetPosition(latitude, longitude, double.NaN, altitude, double.NaN, double.NaN);
		}

		/// <summary>
		/// Runs one frame, unless rendering is disabled or there is no world yet: every layer of
		/// the world that is on is initialized once, then updated, then rendered.
		/// </summary>
		public void OnApplicationIdle(object sender, EventArgs e)
		{
			if (isRenderDisabled || currentWorld == null)
				return;
			currentWorld.RenderableObjects.Update(drawArgs);
			currentWorld.RenderableObjects.Render(drawArgs);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			DrawArgs.LastMousePosition = e.Location;
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			DrawArgs.LastMousePosition = e.Location;
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			DrawArgs.LastMousePosition = e.Location;
			base.OnMouseMove(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				frameTimer.Dispose();
				drawArgs.device.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
