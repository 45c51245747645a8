using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace CS
{
	/// <summary>
	/// Provides a graphical renderer for an <see cref="HeaderStrip"/>. Only supports one <see cref="AreaHeaderStyle"/> at a time.
	/// </summary>
	public class HeaderRenderer : ToolStripProfessionalRenderer
	{
		/// <summary>
		/// One style per renderer; the owning strip pushes its current style in through HeaderStyle
		/// whenever the style changes.
		/// </summary>
		private AreaHeaderStyle _headerStyle;

		/// <summary>
		/// Initializes a new instance of the <see cref="HeaderRenderer"/> class using the specified <see cref="AreaHeaderStyle"/>.
		/// </summary>
		public HeaderRenderer(AreaHeaderStyle headerStyle)
		{
			_headerStyle = headerStyle;
		}

		/// <summary>
		/// Gets or sets the <see cref="AreaHeaderStyle"/> of the renderer.
		/// </summary>
		public AreaHeaderStyle HeaderStyle
		{
			get 	{ return _headerStyle; }
			set	{ _headerStyle = value; }
		}

		/// <summary>
		/// Overrides the <see cref="OnRenderToolStripBackground"/> method to support the custom graphics.
		/// </summary>
		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			Color color1;
			Color color2;

			// Any style other than Large takes the light blue gradient.
			if(_headerStyle == AreaHeaderStyle.Large)
			{
				// Blue gradient for large header
				color1 = Color.FromArgb(89, 135, 214);
				color2 = Color.FromArgb(4, 57, 148);
			}
			else
			{
				// Light blue gradient for small header
				color1 = Color.FromArgb(196, 218, 250);
				color2 = Color.FromArgb(160, 192, 245);
			}

			ToolStrip toolStrip = e.ToolStrip;
			Graphics g = e.Graphics;
			// The rectangle starts at the origin because the background is painted in the strip's
			// own client coordinates.
			Rectangle toolStripBounds = new Rectangle(Point.Empty, toolStrip.Size);

			// LinearGradientBrush throws on an empty rectangle, so a collapsed strip paints
			// nothing at all.
			if((toolStripBounds.Width > 0) && (toolStripBounds.Height > 0))
			using(Brush borderBrush = new LinearGradientBrush(toolStripBounds, color1, color2, LinearGradientMode.Vertical))
			{
				g.FillRectangle(borderBrush, toolStripBounds);
			}

		}

		/// <summary>
		/// Overrides the <see cref="OnRenderToolStripBorder"/> method to prevent a border from being rendered.
		/// </summary>
		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{

		}

	}

	/// <summary>
	/// The area header bar displays the main identity of the function of an area. It contains a graphic 
	/// renderer and a default label control.
	/// </summary>
	public class HeaderStrip : ToolStrip
	{
		// Fields
		private AreaHeaderStyle _headerStyle;
		/// <summary>
		/// Stays null until the constructor creates it, which is why SetHeaderStyle checks it
		/// before use.
		/// </summary>
		private ToolStripLabel	_headerText;
		/// <summary>
		/// The same renderer instance lives for the strip's whole lifetime, so changing the style
		/// mutates it instead of replacing it.
		/// </summary>
		private HeaderRenderer	_renderer;
		/// <summary>
		/// The label's font made for the current style; released when replaced and at Dispose.
		/// </summary>
		private Font			_font;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Initializes a new instance of the <see cref="HeaderStrip"/> class.
		/// </summary>
		public HeaderStrip()
		{   
			// Configure main properties
			Dock = DockStyle.Top;
			GripStyle = ToolStripGripStyle.Hidden;

			// Configure the default header text
			_headerText = new ToolStripLabel();
			_headerText.DisplayStyle = ToolStripItemDisplayStyle.Text;
			_headerText.Text = "[Enter Text]";
			
			// Add the text label to the strip
			Items.AddRange(new ToolStripItem[] { _headerText });
            
			// Create a new renderer instance using the default header style value
			_renderer = new HeaderRenderer(_headerStyle);

			// Attach renderer to the strip
			Renderer = _renderer;
			
			// Force the renderer to use the correct header style during initialization
			SetHeaderStyle();

			// Call designer generated code
			InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HeaderStrip"/> class using the specified container.
		/// </summary>
		public HeaderStrip(IContainer container)
		{   
			// Configure main properties
			Dock = DockStyle.Top;
			// Same setup as the parameterless constructor; any change there has to be made here
			// too.
			GripStyle = ToolStripGripStyle.Hidden;

			// Configure the default header text
			_headerText = new ToolStripLabel();
			_headerText.DisplayStyle = ToolStripItemDisplayStyle.Text;
			_headerText.Text = "[Enter Text]";

			// Add the text label to the strip
			Items.AddRange(new ToolStripItem[] { _headerText });
            
			// Create a new renderer instance using the default header style value
			_renderer = new HeaderRenderer(_headerStyle);

			// Attach renderer to the strip
			Renderer = _renderer;
			
			// Force the renderer to use the correct header style during initialization
			SetHeaderStyle();

			// Required for Windows.Forms Class Composition Designer support
			container.Add(this);

			// Call designer generated code
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the text of the <see cref="HeaderStrip"/> header.
		/// </summary>
		public string HeaderText
		{
			get 	{ return _headerText.Text;  }
			set	{ _headerText.Text = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="AreaHeaderStyle"/> of the <see cref="HeaderStrip"/>.
		/// </summary>
		[DefaultValue(AreaHeaderStyle.Large)]
		public AreaHeaderStyle HeaderStyle
		{
			get 	{ return _headerStyle;  }
			set
			{
				// Store value
				_headerStyle = value;

				// Configure strip
				SetHeaderStyle();
			}
		}

		/// <summary>
		/// The renderer is updated even while the label is null, so the background always follows
		/// the style.
		/// </summary>
		private void SetHeaderStyle()
		{
			// Get the renderer to understand the header style
			_renderer.HeaderStyle = _headerStyle;

			// Check that the label has been created
			if(_headerText != null)
			{
				Font oldFont = _font;
				// Large draws white text on the dark gradient, the other style black text on the
				// light one; each height fits its font.
				if(_headerStyle == AreaHeaderStyle.Large)
				{
					// Large headers
					_headerText.Font = _font = new Font("Arial", 12, FontStyle.Bold);
					ForeColor = Color.White;
					// Assigning Height here overrides the height that comes from docking and from
					// the label's size.
					Height = 27;
				}	
				else
				{
					// Small headers
					_headerText.Font = _font = new Font("Tahoma", 10);
					ForeColor = Color.Black;
					Height = 19;
				}
				if(oldFont != null) oldFont.Dispose();
			}
		}
		 

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="HeaderStrip"/> and optionally releases the managed resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, and the font made in SetHeaderStyle after the label.
			if(disposing && components != null) components.Dispose();
			base.Dispose(disposing);
			if(disposing && _font != null) _font.Dispose();
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			
		}
		 

	}
}
