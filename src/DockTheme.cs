using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace ALRITRA
{
	/// <summary>
	/// Stands in for a DockPanelSuite theme package (none is served): the dock panel shows nothing
	/// until its Theme is set, and a theme must set every factory of its Extender. This one gives
	/// plain controls in system colours: tab strips and captions that draw their texts (captions
	/// with close and pin buttons), the edge strips of hidden panels, splitters, and the drop
	/// targets and outline of a drag (the library turns dragging panels off under Mono, so these
	/// two show only on Windows).
	/// </summary>
	public class DockTheme : ThemeBase
	{
		public DockTheme()
		{
			Factories f = new Factories();
			Extender.AutoHideStripFactory = f;
			Extender.AutoHideWindowFactory = f;
			Extender.WindowSplitterControlFactory = f;
			Extender.DockWindowFactory = f;
			Extender.DockPaneSplitterControlFactory = f;
			Extender.DockPaneCaptionFactory = f;
			Extender.DockPaneStripFactory = f;
			Extender.DockIndicatorFactory = f;
			Extender.DockOutlineFactory = f;
			Extender.PaneIndicatorFactory = f;
			Extender.PanelIndicatorFactory = f;
		}

		const int TabPadding = 6;

		class Factories : DockPanelExtender.IAutoHideStripFactory, DockPanelExtender.IAutoHideWindowFactory,
			DockPanelExtender.IWindowSplitterControlFactory, DockPanelExtender.IDockWindowFactory,
			DockPanelExtender.IDockPaneSplitterControlFactory, DockPanelExtender.IDockPaneCaptionFactory,
			DockPanelExtender.IDockPaneStripFactory, DockPanelExtender.IDockIndicatorFactory,
			DockPanelExtender.IDockOutlineFactory, DockPanelExtender.IPaneIndicatorFactory,
			DockPanelExtender.IPanelIndicatorFactory
		{
			public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) { return new AutoHideStrip(panel); }
			public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) { return new AutoHideWindow(panel); }
			public SplitterBase CreateSplitterControl(ISplitterHost host) { return new WindowSplitter(host); }
			public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState) { return new Window(dockPanel, dockState); }
			public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) { return new DockPane.SplitterControlBase(pane); }
			public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) { return new Caption(pane); }
			public DockPaneStripBase CreateDockPaneStrip(DockPane pane) { return new Strip(pane); }
			public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler dockDragHandler) { return new DockPanel.DockDragHandler.DockIndicator(dockDragHandler); }
			public DockOutlineBase CreateDockOutline() { return new Outline(); }
			public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) { return new Indicator(DockStyle.None); }
			public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) { return new Indicator(style); }
		}

		class Window : DockWindow
		{
			public Window(DockPanel dockPanel, DockState dockState) : base(dockPanel, dockState) { }
		}

		/// <summary>The window a hidden panel slides out in: its active pane, the splitter on the inner side.</summary>
		class AutoHideWindow : DockPanel.AutoHideWindowControl
		{
			public AutoHideWindow(DockPanel dockPanel) : base(dockPanel) { }

			protected override void OnLayout(LayoutEventArgs levent)
			{
				if (DockState == DockState.DockLeftAutoHide)
					m_splitter.Dock = DockStyle.Right;
				else if (DockState == DockState.DockRightAutoHide)
					m_splitter.Dock = DockStyle.Left;
				else if (DockState == DockState.DockTopAutoHide)
					m_splitter.Dock = DockStyle.Bottom;
				else if (DockState == DockState.DockBottomAutoHide)
					m_splitter.Dock = DockStyle.Top;

				Rectangle r = DisplayingRectangle;
				foreach (Control c in Controls)
				{
					DockPane pane = c as DockPane;
					if (pane != null)
						pane.Bounds = pane == ActivePane ? r : new Rectangle(-r.Width, r.Y, r.Width, r.Height);
				}
				base.OnLayout(levent);
			}
		}

		class WindowSplitter : SplitterBase
		{
			ISplitterHost _host;

			public WindowSplitter(ISplitterHost host)
			{
				_host = host;
			}

			protected override int SplitterSize
			{
				get { return _host.DockPanel.Theme.Measures.SplitterSize; }
			}

			protected override void StartDrag()
			{
				_host.DockPanel.BeginDrag(_host, _host.DragControl.RectangleToScreen(Bounds));
			}
		}

		/// <summary>
		/// The pane's caption: its text on the caption colour, then the buttons that pin the pane
		/// (docked, or hidden at its edge) and close its active panel. Being child controls, the
		/// buttons keep their clicks from the caption's drag.
		/// </summary>
		class Caption : DockPaneCaptionBase
		{
			readonly CaptionButton _pin;
			readonly CaptionButton _close;

			public Caption(DockPane pane) : base(pane)
			{
				SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
				_pin = new CaptionButton(true, (s, e) => DockPane.DockState = DockHelper.ToggleAutoHideState(DockPane.DockState));
				_close = new CaptionButton(false, (s, e) => DockPane.CloseActiveContent());
				Controls.Add(_pin);
				Controls.Add(_close);
			}

			protected override int MeasureHeight()
			{
				return Font.Height + TabPadding;
			}

			protected override void OnLayout(LayoutEventArgs levent)
			{
				_close.Bounds = new Rectangle(Width - Height, 0, Height, Height);
				_pin.Bounds = new Rectangle(Width - 2 * Height, 0, Height, Height);
				base.OnLayout(levent);
			}

			protected override void OnRefreshChanges()
			{
				// A floating pane or a document cannot hide at an edge.
				_pin.Visible = !DockPane.IsFloat && DockPane.DockState != DockState.Document;
				Invalidate(true);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				bool active = DockPane.IsActivated;
				Rectangle text = new Rectangle(0, 0, (_pin.Visible ? _pin : _close).Left, Height);
				e.Graphics.FillRectangle(active ? SystemBrushes.ActiveCaption : SystemBrushes.InactiveCaption, ClientRectangle);
				TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, text,
					active ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
			}

			/// <summary>
			/// A button on the caption: a cross, or a pin, upright while the pane is docked and lying
			/// while it hides at its edge.
			/// </summary>
			class CaptionButton : Control
			{
				readonly bool _isPin;

				public CaptionButton(bool isPin, System.EventHandler click)
				{
					_isPin = isPin;
					Click += click;
					SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
				}

				protected override void OnPaint(PaintEventArgs e)
				{
					DockPane pane = ((Caption)Parent).DockPane;
					bool active = pane.IsActivated;
					Graphics g = e.Graphics;
					g.FillRectangle(active ? SystemBrushes.ActiveCaption : SystemBrushes.InactiveCaption, ClientRectangle);
					Rectangle r = Rectangle.Inflate(ClientRectangle, -Height / 4, -Height / 4);
					int mid = r.X + r.Width / 2;
					int collar = r.Y + r.Height / 2;
					using (Pen pen = new Pen(active ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText))
					{
						if (!_isPin)
						{
							g.DrawLine(pen, r.Left, r.Top, r.Right, r.Bottom);
							g.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Top);
							return;
						}
						if (pane.IsAutoHide)
						{
							// Turned a quarter round the centre: the needle points left.
							g.TranslateTransform(mid, collar);
							g.RotateTransform(90);
							g.TranslateTransform(-mid, -collar);
						}
						g.DrawRectangle(pen, mid - r.Width / 4, r.Top, r.Width / 2, collar - r.Top);
						g.DrawLine(pen, r.Left, collar, r.Right, collar);
						g.DrawLine(pen, mid, collar, mid, r.Bottom);
					}
				}
			}
		}

		/// <summary>The pane's tabs, side by side, each as wide as its text.</summary>
		class Strip : DockPaneStripBase
		{
			public Strip(DockPane pane) : base(pane)
			{
				SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
			}

			protected override int MeasureHeight()
			{
				// A tool window shows tabs only when it holds more than one panel.
				if (Appearance == DockPane.AppearanceStyle.ToolWindow && (DockPane.IsAutoHide || Tabs.Count <= 1))
					return 0;
				return Font.Height + TabPadding;
			}

			protected override Rectangle GetTabBounds(Tab tab)
			{
				int x = 0;
				foreach (Tab t in Tabs)
				{
					int w = TextRenderer.MeasureText(t.Content.DockHandler.TabText, Font).Width + 2 * TabPadding;
					if (t.Content == tab.Content)
						return new Rectangle(x, 0, w, Height);
					x += w;
				}
				return Rectangle.Empty;
			}

			protected override int HitTest(Point point)
			{
				for (int i = 0; i < Tabs.Count; i++)
					if (GetTabBounds(Tabs[i]).Contains(point))
						return i;
				return -1;
			}

			protected override void EnsureTabVisible(IDockContent content)
			{
			}

			public override GraphicsPath GetOutline(int index)
			{
				GraphicsPath path = new GraphicsPath();
				path.AddRectangle(RectangleToScreen(GetTabBounds(Tabs[index])));
				return path;
			}

			protected override void OnRefreshChanges()
			{
				Invalidate();
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				e.Graphics.FillRectangle(SystemBrushes.ControlDark, ClientRectangle);
				foreach (Tab tab in Tabs)
				{
					Rectangle r = GetTabBounds(tab);
					bool active = tab.Content == DockPane.ActiveContent;
					e.Graphics.FillRectangle(active ? SystemBrushes.Window : SystemBrushes.Control, r);
					e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, r.X, r.Y, r.Width - 1, r.Height - 1);
					TextRenderer.DrawText(e.Graphics, tab.Content.DockHandler.TabText, Font, r,
						active ? SystemColors.WindowText : SystemColors.ControlText,
						TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
				}
			}
		}

		/// <summary>The tabs of the hidden panels along the dock panel's edges.</summary>
		class AutoHideStrip : AutoHideStripBase
		{
			static readonly DockState[] States = { DockState.DockTopAutoHide, DockState.DockBottomAutoHide,
				DockState.DockLeftAutoHide, DockState.DockRightAutoHide };

			public AutoHideStrip(DockPanel panel) : base(panel)
			{
				SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
				// The strip covers the whole panel, cut to its edges by its Region; Mono does not
				// cut the window, so above the docked windows it would hide them. The panel lays
				// out after every change of its controls: the strip is then put behind them all.
				panel.Layout += (s, e) =>
				{
					if (Parent == panel)
						panel.Controls.SetChildIndex(this, panel.Controls.Count - 1);
				};
			}

			static bool Vertical(DockState state)
			{
				return state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
			}

			// Every tab with its rectangle, edge by edge, a gap between panes.
			IEnumerable<KeyValuePair<Tab, Rectangle>> TabRectangles()
			{
				foreach (DockState state in States)
				{
					Rectangle strip = GetTabStripRectangle(state);
					int pos = 0;
					foreach (Pane pane in GetPanes(state))
					{
						foreach (Tab tab in pane.AutoHideTabs)
						{
							int len = TextRenderer.MeasureText(tab.Content.DockHandler.TabText, Font).Width + 2 * TabPadding;
							yield return new KeyValuePair<Tab, Rectangle>(tab, Vertical(state)
								? new Rectangle(strip.X, strip.Y + pos, strip.Width, len)
								: new Rectangle(strip.X + pos, strip.Y, len, strip.Height));
							pos += len;
						}
						pos += TabPadding;
					}
				}
			}

			protected override int MeasureHeight()
			{
				return Font.Height + TabPadding;
			}

			protected override Rectangle GetTabBounds(Tab tab)
			{
				foreach (KeyValuePair<Tab, Rectangle> t in TabRectangles())
					if (t.Key.Content == tab.Content)
						return t.Value;
				return Rectangle.Empty;
			}

			protected override IDockContent HitTest(Point point)
			{
				foreach (KeyValuePair<Tab, Rectangle> t in TabRectangles())
					if (t.Value.Contains(point))
						return t.Key.Content;
				return null;
			}

			protected override void OnRefreshChanges()
			{
				Invalidate();
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				Graphics g = e.Graphics;
				g.FillRectangle(SystemBrushes.Control, ClientRectangle);
				using (StringFormat centre = new StringFormat())
				{
					centre.Alignment = StringAlignment.Center;
					centre.LineAlignment = StringAlignment.Center;
					foreach (KeyValuePair<Tab, Rectangle> t in TabRectangles())
					{
						Rectangle r = t.Value;
						g.DrawRectangle(SystemPens.ControlDarkDark, r.X, r.Y, r.Width - 1, r.Height - 1);
						// Tabs on the left and right edges are written downwards; clipped to the tab
						// first, as under Mono rotated text may not show otherwise.
						GraphicsState state = g.Save();
						g.SetClip(r);
						if (r.Height > r.Width)
						{
							g.TranslateTransform(r.Right, r.Top);
							g.RotateTransform(90);
							r = new Rectangle(0, 0, r.Height, r.Width);
						}
						g.DrawString(t.Key.Content.DockHandler.TabText, Font, SystemBrushes.ControlText, r, centre);
						g.Restore(state);
					}
				}
			}
		}

		/// <summary>
		/// A drop target shown while a panel is dragged: one square for a dock panel edge
		/// (or its document area), or the cross of five squares over a pane when style is None.
		/// </summary>
		class Indicator : Control, DockPanel.IPaneIndicator, DockPanel.IPanelIndicator
		{
			const int Cell = 28;
			DockStyle _style;
			DockStyle _status;

			public Indicator(DockStyle style)
			{
				_style = style;
				Size = style == DockStyle.None ? new Size(3 * Cell, 3 * Cell) : new Size(Cell, Cell);
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			}

			public DockStyle Status
			{
				get { return _status; }
				set { _status = value; Invalidate(); }
			}

			public GraphicsPath DisplayingGraphicsPath
			{
				get
				{
					GraphicsPath path = new GraphicsPath();
					foreach (DockStyle s in Cells())
						path.AddRectangle(CellBounds(s));
					return path;
				}
			}

			IEnumerable<DockStyle> Cells()
			{
				if (_style != DockStyle.None)
					return new DockStyle[] { _style };
				return new DockStyle[] { DockStyle.Top, DockStyle.Left, DockStyle.Fill, DockStyle.Right, DockStyle.Bottom };
			}

			Rectangle CellBounds(DockStyle s)
			{
				if (_style != DockStyle.None)
					return new Rectangle(0, 0, Cell, Cell);
				int col = s == DockStyle.Left ? 0 : s == DockStyle.Right ? 2 : 1;
				int row = s == DockStyle.Top ? 0 : s == DockStyle.Bottom ? 2 : 1;
				return new Rectangle(col * Cell, row * Cell, Cell, Cell);
			}

			public DockStyle HitTest(Point pt)
			{
				if (!Visible)
					return DockStyle.None;
				pt = PointToClient(pt);
				foreach (DockStyle s in Cells())
					if (CellBounds(s).Contains(pt))
						return s;
				return DockStyle.None;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				foreach (DockStyle s in Cells())
				{
					Rectangle r = CellBounds(s);
					e.Graphics.FillRectangle(SystemBrushes.Control, r);
					e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, r.X, r.Y, r.Width - 1, r.Height - 1);
					// The part of the target the panel would take.
					Rectangle part = Rectangle.Inflate(r, -5, -5);
					if (s == DockStyle.Left || s == DockStyle.Right)
						part.Width /= 2;
					if (s == DockStyle.Right)
						part.X += part.Width;
					if (s == DockStyle.Top || s == DockStyle.Bottom)
						part.Height /= 2;
					if (s == DockStyle.Bottom)
						part.Y += part.Height;
					e.Graphics.FillRectangle(s == _status ? SystemBrushes.Highlight : SystemBrushes.ControlDark, part);
				}
			}
		}

		/// <summary>Shows, while a panel is dragged, where it would go.</summary>
		class Outline : DockOutlineBase
		{
			DragForm _form = new DragForm();

			public Outline()
			{
				_form.StartPosition = FormStartPosition.Manual;
				_form.BackColor = SystemColors.Highlight;
				_form.Opacity = 0.5;
			}

			protected override void OnShow()
			{
				Rectangle r;
				if (DockTo == null)
					r = FloatWindowBounds;
				else
				{
					DockPanel panel = DockTo as DockPanel;
					r = panel == null ? DockTo.ClientRectangle : FlagFullEdge ? panel.DockArea : panel.DocumentWindowBounds;
					r = DockTo.RectangleToScreen(r);
					// Half of the target on the side it docks to.
					if (Dock == DockStyle.Left || Dock == DockStyle.Right)
						r.Width /= 2;
					if (Dock == DockStyle.Right)
						r.X += r.Width;
					if (Dock == DockStyle.Top || Dock == DockStyle.Bottom)
						r.Height /= 2;
					if (Dock == DockStyle.Bottom)
						r.Y += r.Height;
				}
				_form.Bounds = r;
				_form.Show(false);
			}

			protected override void OnClose()
			{
				_form.Close();
			}
		}
	}
}
