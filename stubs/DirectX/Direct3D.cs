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

	public enum DeviceType { Hardware = 1 }

	[Flags]
	public enum CreateFlags { SoftwareVertexProcessing = 0x20 }

	public enum SwapEffect { Discard = 1 }

	[Flags]
	public enum VertexFormats
	{
		Position = 0x002,
		Normal = 0x010,
		Diffuse = 0x040,
		Texture1 = 0x100
	}

	public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleStrip = 5, TriangleFan = 6 }

	public enum Cull { None = 1, Clockwise = 2, CounterClockwise = 3 }

	public enum TextureOperation { Disable = 1, SelectArg1 = 2, Modulate = 4, Add = 7 }

	public enum LightType { Directional = 3 }

	[Flags]
	public enum MeshFlags { Managed = 0x220 }

	[Flags]
	public enum LockFlags { None = 0 }

	[Flags]
	public enum SpriteFlags { AlphaBlend = 0x10 }

	[Flags]
	public enum DrawTextFormat { None = 0 }

	public enum FontWeight { Normal = 400, Bold = 700 }

	#endregion

	#region device

	public class PresentParameters
	{
		public bool Windowed;
		public SwapEffect SwapEffect;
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
		public bool Lighting { get; set; }
		public bool ZBufferEnable { get; set; }
		public Color Ambient { get; set; }
		public float PointSize { get; set; }
	}

	public class TextureState
	{
		public TextureOperation ColorOperation { get; set; }
	}

	/// <summary>Eight texture stages; stage 0 modulates, the others are off, until set.</summary>
	public class TextureStates
	{
		TextureState[] stages = new TextureState[8];

		internal TextureStates()
		{
			for (int i = 0; i < stages.Length; i++)
				stages[i] = new TextureState { ColorOperation = i == 0 ? TextureOperation.Modulate : TextureOperation.Disable };
		}

		public TextureState this[int index] { get { return stages[index]; } }
	}

	public class Transforms
	{
		public Matrix World { get; set; } = Matrix.Identity;
	}

	public class Light
	{
		public LightType Type { get; set; }
		public Color Diffuse { get; set; }
		public Vector3 Direction { get; set; }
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
		}

		public RenderStates RenderState { get; } = new RenderStates();
		public TextureStates TextureState { get; } = new TextureStates();
		public Transforms Transform { get; } = new Transforms();
		public LightsCollection Lights { get; } = new LightsCollection();
		public Caps DeviceCaps { get { return new Caps(); } }
		public VertexFormats VertexFormat { get; set; }
		public Material Material { get; set; }

		public void SetTexture(int stage, Texture texture)
		{
		}

		public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData)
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
		}

		public struct PositionTextured
		{
			public float X;
			public float Y;
			public float Z;
			public float Tu;
			public float Tv;
		}
	}

	public struct Material
	{
		public Color Ambient { get; set; }
		public Color Diffuse { get; set; }
	}

	public struct ExtendedMaterial
	{
		public string TextureFilename { get; set; }
	}

	#endregion

	#region textures

	public class Texture : IDisposable
	{
		int width;
		int height;

		internal Texture(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Level 0 has the image's size, each further level half of it.</summary>
		public Surface GetSurfaceLevel(int level)
		{
			return new Surface(new SurfaceDescription { Width = Math.Max(1, width >> level), Height = Math.Max(1, height >> level) });
		}

		public void Dispose()
		{
		}
	}

	public struct SurfaceDescription
	{
		public int Width;
		public int Height;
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
		/// a missing or unreadable file throws. Paths are read as Windows reads them: the program
		/// joins folders with '\', which System.Drawing does not take here.</summary>
		public static Texture FromFile(Device device, string srcFile)
		{
			using (Bitmap bitmap = new Bitmap(srcFile.Replace('\\', '/')))
				return new Texture(bitmap.Width, bitmap.Height);
		}
	}

	#endregion

	#region sprites, lines, fonts

	public class Sprite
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

		public void End()
		{
		}
	}

	public class Line : IDisposable
	{
		public Line(Device device)
		{
		}

		public float Width { get; set; }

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
		public FontWeight Weight;
		public bool IsItalic;
		public string FaceName;
	}

	/// <summary>Draws nothing; measures text with System.Drawing at the font's height in pixels.</summary>
	public class Font
	{
		static readonly Graphics measureGraphics = Graphics.FromImage(new Bitmap(1, 1));
		System.Drawing.Font drawingFont;

		public Font(Device device, FontDescription description)
		{
			FontStyle style = FontStyle.Regular;
			if (description.Weight == FontWeight.Bold)
				style |= FontStyle.Bold;
			if (description.IsItalic)
				style |= FontStyle.Italic;
			drawingFont = new System.Drawing.Font(description.FaceName, Math.Max(1, Math.Abs(description.Height)), style, GraphicsUnit.Pixel);
		}

		public Font(Device device, System.Drawing.Font font)
		{
			drawingFont = font;
		}

		public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format, Color color)
		{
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
	}

	#endregion
}
