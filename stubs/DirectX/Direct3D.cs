// Stands in for Managed DirectX 1.1 (assembly Microsoft.DirectX.Direct3D): the renderer's device,
// states, vertices, textures, sprites, lines and fonts. The renderer is not rebuilt here: it draws
// nothing. States the code sets keep their value to be read back; textures and text are measured
// with System.Drawing; the math (Math.cs) is real.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	#region enums

	public enum DeviceType { Hardware = 1, Reference = 2, Software = 3 }

	[Flags]
	public enum CreateFlags
	{
		FpuPreserve = 0x2,
		MultiThreaded = 0x4,
		PureDevice = 0x10,
		SoftwareVertexProcessing = 0x20,
		HardwareVertexProcessing = 0x40,
		MixedVertexProcessing = 0x80
	}

	public enum SwapEffect { Discard = 1, Flip = 2, Copy = 3 }

	public enum DepthFormat { Unknown = 0, D16 = 80, D24S8 = 75, D24X8 = 77, D32 = 71 }

	[Flags]
	public enum VertexFormats
	{
		None = 0,
		Position = 0x002,
		Transformed = 0x004,
		Normal = 0x010,
		PointSize = 0x020,
		Diffuse = 0x040,
		Specular = 0x080,
		Texture0 = 0x000,
		Texture1 = 0x100,
		Texture2 = 0x200
	}

	public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }

	public enum Cull { None = 1, Clockwise = 2, CounterClockwise = 3 }

	public enum TextureOperation
	{
		Disable = 1,
		SelectArg1 = 2,
		SelectArg2 = 3,
		Modulate = 4,
		Modulate2X = 5,
		Modulate4X = 6,
		Add = 7,
		AddSigned = 8,
		AddSigned2X = 9,
		Subtract = 10,
		AddSmooth = 11,
		BlendDiffuseAlpha = 12,
		BlendTextureAlpha = 13,
		BlendFactorAlpha = 14,
		BlendTextureAlphaPM = 15,
		BlendCurrentAlpha = 16
	}

	public enum LightType { Point = 1, Spot = 2, Directional = 3 }

	[Flags]
	public enum MeshFlags
	{
		Use32Bit = 0x001,
		DoNotClip = 0x002,
		Points = 0x004,
		RtPatches = 0x008,
		NPatches = 0x4000,
		VbSystemMem = 0x010,
		VbManaged = 0x020,
		VbWriteOnly = 0x040,
		VbDynamic = 0x080,
		IbSystemMem = 0x100,
		IbManaged = 0x200,
		IbWriteOnly = 0x400,
		IbDynamic = 0x800,
		SystemMemory = 0x110,
		Managed = 0x220,
		WriteOnly = 0x440,
		Dynamic = 0x880
	}

	[Flags]
	public enum LockFlags
	{
		None = 0,
		ReadOnly = 0x10,
		Discard = 0x2000,
		NoOverwrite = 0x1000,
		NoSystemLock = 0x800
	}

	[Flags]
	public enum SpriteFlags
	{
		None = 0,
		DoNotSaveState = 0x1,
		DoNotModifyRenderState = 0x2,
		ObjectSpace = 0x4,
		Billboard = 0x8,
		AlphaBlend = 0x10,
		SortTexture = 0x20,
		SortDepthFrontToBack = 0x40,
		SortDepthBackToFront = 0x80
	}

	[Flags]
	public enum DrawTextFormat
	{
		None = 0x0,
		Top = 0x0,
		Left = 0x0,
		Center = 0x1,
		Right = 0x2,
		VerticalCenter = 0x4,
		Bottom = 0x8,
		WordBreak = 0x10,
		SingleLine = 0x20,
		ExpandTabs = 0x40,
		NoClip = 0x100,
		CalculateRect = 0x400,
		RtlReading = 0x20000
	}

	public enum FontWeight
	{
		DoNotCare = 0,
		Thin = 100,
		ExtraLight = 200,
		Light = 300,
		Normal = 400,
		Medium = 500,
		SemiBold = 600,
		Bold = 700,
		ExtraBold = 800,
		Heavy = 900
	}

	public enum Filter { None = 1, Point = 2, Linear = 3, Triangle = 4, Box = 5 }

	[Flags]
	public enum Usage { None = 0, RenderTarget = 0x1, DepthStencil = 0x2, WriteOnly = 0x8, Dynamic = 0x200, AutoGenerateMipMap = 0x400 }

	public enum Pool { Default = 0, Managed = 1, SystemMemory = 2, Scratch = 3 }

	public enum Format
	{
		Unknown = 0,
		R8G8B8 = 20,
		A8R8G8B8 = 21,
		X8R8G8B8 = 22,
		R5G6B5 = 23,
		X1R5G5B5 = 24,
		A1R5G5B5 = 25,
		A4R4G4B4 = 26,
		Dxt1 = 0x31545844,
		Dxt3 = 0x33545844,
		Dxt5 = 0x35545844
	}

	#endregion

	#region device

	public class PresentParameters
	{
		public bool Windowed;
		public SwapEffect SwapEffect;
		public bool EnableAutoDepthStencil;
		public DepthFormat AutoDepthStencilFormat;
	}

	public struct Viewport
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public float MinZ;
		public float MaxZ;
	}

	public struct VertexProcessingCaps
	{
		public bool SupportsDirectionalLights { get { return true; } }
	}

	/// <summary>Answers as a card with hardware directional lights and 8 active lights.</summary>
	public struct Caps
	{
		public VertexProcessingCaps VertexProcessingCaps { get { return new VertexProcessingCaps(); } }
		public int MaxActiveLights { get { return 8; } }
	}

	public class RenderStates
	{
		public Cull CullMode { get; set; } = Cull.CounterClockwise;
		public bool Lighting { get; set; } = true;
		public bool ZBufferEnable { get; set; } = true;
		public Color Ambient { get; set; } = Color.FromArgb(0, 0, 0, 0);
		public float PointSize { get; set; } = 1f;
	}

	public class TextureState
	{
		public TextureOperation ColorOperation { get; set; }
	}

	public class TextureStates
	{
		TextureState[] stages = new TextureState[8];

		internal TextureStates()
		{
			for (int i = 0; i < stages.Length; i++)
				stages[i] = new TextureState();
			// Stage 0 modulates by default, the others are off.
			stages[0].ColorOperation = TextureOperation.Modulate;
			for (int i = 1; i < stages.Length; i++)
				stages[i].ColorOperation = TextureOperation.Disable;
		}

		public TextureState this[int index] { get { return stages[index]; } }
	}

	public class Transforms
	{
		public Matrix World { get; set; } = Matrix.Identity;
		public Matrix View { get; set; } = Matrix.Identity;
		public Matrix Projection { get; set; } = Matrix.Identity;
	}

	public class Light
	{
		public LightType Type { get; set; } = LightType.Directional;
		public Color Diffuse { get; set; }
		public Color Ambient { get; set; }
		public Vector3 Direction { get; set; }
		public Vector3 Position { get; set; }
		public bool Enabled { get; set; }

		/// <summary>Hands the light to the renderer, which draws nothing: no effect.</summary>
		public void Update()
		{
		}
	}

	public class LightsCollection
	{
		Light[] lights = new Light[8];

		internal LightsCollection()
		{
			for (int i = 0; i < lights.Length; i++)
				lights[i] = new Light();
		}

		public Light this[int index] { get { return lights[index]; } }
	}

	public class Device : IDisposable
	{
		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
		{
			Size size = renderWindow.ClientSize;
			Viewport = new Viewport { Width = size.Width, Height = size.Height, MaxZ = 1f };
		}

		public RenderStates RenderState { get; } = new RenderStates();
		public TextureStates TextureState { get; } = new TextureStates();
		public Transforms Transform { get; } = new Transforms();
		public LightsCollection Lights { get; } = new LightsCollection();
		public Caps DeviceCaps { get { return new Caps(); } }
		public VertexFormats VertexFormat { get; set; }
		public Material Material { get; set; }
		public Viewport Viewport { get; set; }

		public void SetTexture(int stage, BaseTexture texture)
		{
		}

		public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData)
		{
		}

		public void DrawIndexedUserPrimitives(PrimitiveType primitiveType, int minVertexIndex, int numVertexIndices, int primitiveCount,
			object indexData, bool sixteenBitIndices, object vertexStreamZeroData)
		{
		}

		public void Dispose()
		{
		}
	}

	#endregion

	#region vertices and materials

	public struct CustomVertex
	{
		public struct PositionColored
		{
			public float X;
			public float Y;
			public float Z;
			public int Color;

			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;

			public PositionColored(float xvalue, float yvalue, float zvalue, int c)
			{
				X = xvalue;
				Y = yvalue;
				Z = zvalue;
				Color = c;
			}

			public PositionColored(Vector3 value, int c) : this(value.X, value.Y, value.Z, c)
			{
			}

			public Vector3 Position
			{
				get { return new Vector3(X, Y, Z); }
				set { X = value.X; Y = value.Y; Z = value.Z; }
			}
		}

		public struct PositionTextured
		{
			public float X;
			public float Y;
			public float Z;
			public float Tu;
			public float Tv;

			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;

			public PositionTextured(float xvalue, float yvalue, float zvalue, float u, float v)
			{
				X = xvalue;
				Y = yvalue;
				Z = zvalue;
				Tu = u;
				Tv = v;
			}

			public PositionTextured(Vector3 value, float u, float v) : this(value.X, value.Y, value.Z, u, v)
			{
			}

			public Vector3 Position
			{
				get { return new Vector3(X, Y, Z); }
				set { X = value.X; Y = value.Y; Z = value.Z; }
			}
		}

		public struct TransformedColored
		{
			public float X;
			public float Y;
			public float Z;
			public float Rhw;
			public int Color;

			public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse;

			public TransformedColored(float xvalue, float yvalue, float zvalue, float rhwvalue, int c)
			{
				X = xvalue;
				Y = yvalue;
				Z = zvalue;
				Rhw = rhwvalue;
				Color = c;
			}
		}
	}

	public struct Material
	{
		public Color Ambient { get; set; }
		public Color Diffuse { get; set; }
		public Color Specular { get; set; }
		public Color Emissive { get; set; }
		public float SpecularSharpness { get; set; }
	}

	public struct ExtendedMaterial
	{
		public Material Material3D { get; set; }
		public string TextureFilename { get; set; }
	}

	#endregion

	#region textures

	public class BaseTexture : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public class Texture : BaseTexture
	{
		internal int width;
		internal int height;
		internal Format format;

		public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public Surface GetSurfaceLevel(int level)
		{
			return new Surface(new SurfaceDescription { Width = Math.Max(1, width >> level), Height = Math.Max(1, height >> level), Format = format });
		}
	}

	public struct SurfaceDescription
	{
		public int Width;
		public int Height;
		public Format Format;
	}

	public class Surface : IDisposable
	{
		internal Surface(SurfaceDescription description)
		{
			Description = description;
		}

		public SurfaceDescription Description { get; }

		public void Dispose()
		{
		}
	}

	public sealed class TextureLoader
	{
		/// <summary>Reads the image file with System.Drawing, so the texture has the image's size;
		/// a missing or unreadable file throws.</summary>
		public static Texture FromFile(Device device, string srcFile)
		{
			using (Bitmap bitmap = new Bitmap(srcFile))
				return new Texture(device, bitmap.Width, bitmap.Height, 1, Usage.None, Format.A8R8G8B8, Pool.Managed);
		}
	}

	#endregion

	#region sprites, lines, fonts

	public class Sprite : IDisposable
	{
		public Sprite(Device device)
		{
		}

		public void Begin(SpriteFlags flags)
		{
		}

		public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, Color color)
		{
		}

		public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, int color)
		{
		}

		public void End()
		{
		}

		public void Dispose()
		{
		}
	}

	public class Line : IDisposable
	{
		public Line(Device device)
		{
		}

		public float Width { get; set; } = 1f;

		public void Draw(Vector2[] vertexList, Color color)
		{
		}

		public void Draw(Vector2[] vertexList, int color)
		{
		}

		public void Dispose()
		{
		}
	}

	public struct FontDescription
	{
		public int Height;
		public int Width;
		public FontWeight Weight;
		public bool IsItalic;
		public string FaceName;
	}

	/// <summary>Draws nothing; measures text with System.Drawing at the font's height in pixels.</summary>
	public class Font : IDisposable
	{
		static readonly Graphics measureGraphics = Graphics.FromImage(new Bitmap(1, 1));
		FontDescription description;
		System.Drawing.Font drawingFont;

		public Font(Device device, FontDescription description)
		{
			this.description = description;
		}

		public Font(Device device, System.Drawing.Font font)
		{
			description.FaceName = font.Name;
			description.Height = (int)Math.Round(font.GetHeight());
			description.Weight = font.Bold ? FontWeight.Bold : FontWeight.Normal;
			description.IsItalic = font.Italic;
		}

		public FontDescription Description { get { return description; } }

		public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format, Color color)
		{
			if (drawingFont == null)
			{
				FontStyle style = FontStyle.Regular;
				if (description.Weight >= FontWeight.SemiBold)
					style |= FontStyle.Bold;
				if (description.IsItalic)
					style |= FontStyle.Italic;
				float height = Math.Max(1, Math.Abs(description.Height));
				drawingFont = new System.Drawing.Font(description.FaceName ?? "Arial", height, style, GraphicsUnit.Pixel);
			}
			lock (measureGraphics)
			{
				SizeF size = measureGraphics.MeasureString(text, drawingFont);
				return new Rectangle(0, 0, (int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
			}
		}

		public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format, int color)
		{
			return MeasureString(sprite, text, format, Color.FromArgb(color));
		}

		/// <summary>Draws nothing; returns the height of the text, as the renderer does.</summary>
		public int DrawText(Sprite sprite, string text, int x, int y, Color color)
		{
			return MeasureString(sprite, text, DrawTextFormat.None, color).Height;
		}

		public int DrawText(Sprite sprite, string text, int x, int y, int color)
		{
			return DrawText(sprite, text, x, y, Color.FromArgb(color));
		}

		public void Dispose()
		{
			if (drawingFont != null)
				drawingFont.Dispose();
			drawingFont = null;
		}
	}

	#endregion
}
