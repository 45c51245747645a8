// Stands in for Managed DirectX 1.1 (assembly Microsoft.DirectX.Direct3D): meshes and their
// buffers. The renderer is not rebuilt here and draws nothing. Mesh.FromFile reads the first Mesh
// of a text .x file (vertices, faces, materials and texture names) so that the counts are real.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.DirectX.Direct3D
{
	public class VertexBuffer
	{
		internal object data;

		public void SetData(object data, int lockAtOffset, LockFlags flags)
		{
			this.data = data;
		}
	}

	public class IndexBuffer
	{
		internal object data;

		public void SetData(object data, int lockAtOffset, LockFlags flags)
		{
			this.data = data;
		}
	}

	public class MeshOptions
	{
		internal MeshOptions(MeshFlags value)
		{
			Value = value;
		}

		public MeshFlags Value { get; }
	}

	public class Mesh : IDisposable
	{
		int[] attributes;

		public Mesh(int numFaces, int numVertices, MeshFlags options, VertexFormats vertexFormat, Device device)
		{
			NumberFaces = numFaces;
			NumberVertices = numVertices;
			Options = new MeshOptions(options);
			VertexFormat = vertexFormat;
			attributes = new int[numFaces];
		}

		public int NumberFaces { get; }
		public int NumberVertices { get; }
		public MeshOptions Options { get; }
		public VertexFormats VertexFormat { get; }
		public VertexBuffer VertexBuffer { get; } = new VertexBuffer();
		public IndexBuffer IndexBuffer { get; } = new IndexBuffer();

		/// <summary>A copy of the face subset numbers, written back by UnlockAttributeBuffer.</summary>
		public int[] LockAttributeBufferArray(LockFlags flags)
		{
			return (int[])attributes.Clone();
		}

		public void UnlockAttributeBuffer(int[] dataAttribute)
		{
			attributes = (int[])dataAttribute.Clone();
		}

		public Mesh Clone(MeshFlags options, VertexFormats vertexFormat, Device device)
		{
			Mesh mesh = new Mesh(NumberFaces, NumberVertices, options, vertexFormat, device);
			mesh.attributes = (int[])attributes.Clone();
			mesh.VertexBuffer.data = VertexBuffer.data;
			mesh.IndexBuffer.data = IndexBuffer.data;
			return mesh;
		}

		/// <summary>Normals only serve the renderer, which draws nothing: no effect.</summary>
		public void ComputeNormals()
		{
		}

		public void DrawSubset(int attributeID)
		{
		}

		public void Dispose()
		{
		}

		/// <summary>Loads the first Mesh of a text .x file: its vertices, its faces (polygons
		/// become triangle fans) and its material list. A missing file throws.</summary>
		public static Mesh FromFile(string filename, MeshFlags options, Device device, out ExtendedMaterial[] materials)
		{
			string text = File.ReadAllText(filename, Encoding.ASCII);
			if (text.Length < 16 || !text.StartsWith("xof ") || text.Substring(8, 4) != "txt ")
				throw new InvalidDataException("Not a text .x file: " + filename);
			XNode root = XNode.Parse(text.Substring(16));
			XNode meshNode = root.Find("Mesh");
			if (meshNode == null)
				throw new InvalidDataException("No Mesh in " + filename);

			List<string> v = meshNode.Values;
			int k = 0;
			int numVertices = int.Parse(v[k++]);
			Vector3[] positions = new Vector3[numVertices];
			for (int i = 0; i < numVertices; i++)
				positions[i] = new Vector3(Float(v[k++]), Float(v[k++]), Float(v[k++]));
			int numPolygons = int.Parse(v[k++]);
			List<short> indices = new List<short>();
			List<int> polygonOfFace = new List<int>();
			for (int p = 0; p < numPolygons; p++)
			{
				int count = int.Parse(v[k++]);
				short first = short.Parse(v[k]);
				for (int j = 2; j < count; j++)
				{
					indices.Add(first);
					indices.Add(short.Parse(v[k + j - 1]));
					indices.Add(short.Parse(v[k + j]));
					polygonOfFace.Add(p);
				}
				k += count;
			}

			VertexFormats format = VertexFormats.Position;
			if (meshNode.Child("MeshNormals") != null)
				format |= VertexFormats.Normal;
			if (meshNode.Child("MeshTextureCoords") != null)
				format |= VertexFormats.Texture1;

			Mesh mesh = new Mesh(polygonOfFace.Count, numVertices, options, format, device);
			mesh.VertexBuffer.data = positions;
			mesh.IndexBuffer.data = indices.ToArray();

			materials = new ExtendedMaterial[0];
			XNode list = meshNode.Child("MeshMaterialList");
			if (list != null)
			{
				int numMaterials = int.Parse(list.Values[0]);
				int numIndexes = int.Parse(list.Values[1]);
				for (int f = 0; f < polygonOfFace.Count; f++)
				{
					// A shorter list repeats its last entry for the remaining faces.
					int p = Math.Min(polygonOfFace[f], numIndexes - 1);
					mesh.attributes[f] = int.Parse(list.Values[2 + p]);
				}
				materials = new ExtendedMaterial[numMaterials];
				int m = 0;
				foreach (XNode child in list.Children)
				{
					XNode material = child.Type == "{" ? root.FindNamed(child.Name) : child;
					if (m < numMaterials && material != null && material.Type == "Material")
						materials[m++] = ReadMaterial(material);
				}
			}
			return mesh;
		}

		static ExtendedMaterial ReadMaterial(XNode node)
		{
			List<string> v = node.Values;
			Material material = new Material();
			material.Diffuse = ColorOf(v[3], v[0], v[1], v[2]);
			material.Ambient = material.Diffuse;
			material.SpecularSharpness = Float(v[4]);
			material.Specular = ColorOf("1", v[5], v[6], v[7]);
			material.Emissive = ColorOf("1", v[8], v[9], v[10]);
			ExtendedMaterial extended = new ExtendedMaterial();
			extended.Material3D = material;
			XNode texture = node.Child("TextureFilename");
			if (texture != null && texture.Values.Count > 0)
				extended.TextureFilename = texture.Values[0];
			return extended;
		}

		static float Float(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		static Color ColorOf(string a, string r, string g, string b)
		{
			return Color.FromArgb(Byte(a), Byte(r), Byte(g), Byte(b));
		}

		static int Byte(string s)
		{
			return (int)Math.Round(Math.Max(0f, Math.Min(1f, Float(s))) * 255);
		}

		/// <summary>A data object of a text .x file: its type, name, values (numbers and strings in
		/// order) and child objects. A reference "{ name }" is a child of type "{".</summary>
		class XNode
		{
			public string Type;
			public string Name;
			public List<string> Values = new List<string>();
			public List<XNode> Children = new List<XNode>();

			public static XNode Parse(string text)
			{
				List<string> tokens = Tokenize(text);
				int pos = 0;
				XNode root = new XNode { Type = "" };
				while (pos < tokens.Count)
					ReadMember(tokens, ref pos, root);
				return root;
			}

			public XNode Child(string type)
			{
				return Children.Find(c => c.Type == type);
			}

			public XNode Find(string type)
			{
				foreach (XNode child in Children)
				{
					XNode found = child.Type == type ? child : child.Find(type);
					if (found != null)
						return found;
				}
				return null;
			}

			public XNode FindNamed(string name)
			{
				foreach (XNode child in Children)
				{
					XNode found = child.Type != "{" && child.Name == name ? child : child.FindNamed(name);
					if (found != null)
						return found;
				}
				return null;
			}

			// Reads one value, separator, reference or data object at pos into parent.
			static void ReadMember(List<string> tokens, ref int pos, XNode parent)
			{
				string t = tokens[pos++];
				if (t == ";" || t == "," || t.StartsWith("<"))
					return;
				if (t == "{")
				{
					// A reference to a named object: "{ name }".
					parent.Children.Add(new XNode { Type = "{", Name = tokens[pos] });
					while (tokens[pos++] != "}")
					{
					}
					return;
				}
				if (t.StartsWith("\""))
				{
					parent.Values.Add(t.Substring(1, t.Length - 2));
					return;
				}
				if (char.IsDigit(t[0]) || t[0] == '-' || t[0] == '.' || t[0] == '+')
				{
					parent.Values.Add(t);
					return;
				}
				if (t == "template")
				{
					// A template declares a type: skipped up to its closing brace.
					while (tokens[pos++] != "{")
					{
					}
					for (int depth = 1; depth > 0; pos++)
						depth += tokens[pos] == "{" ? 1 : tokens[pos] == "}" ? -1 : 0;
					return;
				}
				// An object: "Type [name] { ... }".
				XNode node = new XNode { Type = t };
				if (tokens[pos] != "{")
					node.Name = tokens[pos++];
				pos++;
				while (tokens[pos] != "}")
					ReadMember(tokens, ref pos, node);
				pos++;
				parent.Children.Add(node);
			}

			static List<string> Tokenize(string text)
			{
				List<string> tokens = new List<string>();
				int i = 0;
				while (i < text.Length)
				{
					char c = text[i];
					if (char.IsWhiteSpace(c))
						i++;
					else if (c == '#' || (c == '/' && i + 1 < text.Length && text[i + 1] == '/'))
					{
						while (i < text.Length && text[i] != '\n')
							i++;
					}
					else if (c == '{' || c == '}' || c == ';' || c == ',')
					{
						tokens.Add(c.ToString());
						i++;
					}
					else if (c == '"')
					{
						int end = text.IndexOf('"', i + 1);
						tokens.Add(text.Substring(i, end - i + 1));
						i = end + 1;
					}
					else if (c == '<')
					{
						int end = text.IndexOf('>', i);
						tokens.Add(text.Substring(i, end - i + 1));
						i = end + 1;
					}
					else
					{
						int start = i;
						while (i < text.Length && !char.IsWhiteSpace(text[i]) && "{};,\"<".IndexOf(text[i]) < 0)
							i++;
						tokens.Add(text.Substring(start, i - start));
					}
				}
				return tokens;
			}
		}
	}
}
