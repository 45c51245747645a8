// Stands in for Managed DirectX 1.1 (assembly Microsoft.DirectX.Direct3D): meshes and their
// buffers. The renderer is not rebuilt here and draws nothing, so the buffers keep no vertices.
// Mesh.FromFile reads the first Mesh of a text .x file for its counts, its vertex format and the
// texture names of its materials.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>Vertices only serve the renderer, which draws nothing: SetData keeps nothing.</summary>
	public class VertexBuffer
	{
		public void SetData(object data, int lockAtOffset, LockFlags flags)
		{
		}
	}

	/// <summary>Indices only serve the renderer, which draws nothing: SetData keeps nothing.</summary>
	public class IndexBuffer
	{
		public void SetData(object data, int lockAtOffset, LockFlags flags)
		{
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
		int numFaces;
		int numVertices;
		int[] attributes;

		public Mesh(int numFaces, int numVertices, MeshFlags options, VertexFormats vertexFormat, Device device)
		{
			this.numFaces = numFaces;
			this.numVertices = numVertices;
			Options = new MeshOptions(options);
			VertexFormat = vertexFormat;
			attributes = new int[numFaces];
		}

		public MeshOptions Options { get; }
		public VertexFormats VertexFormat { get; }
		public VertexBuffer VertexBuffer { get; } = new VertexBuffer();
		public IndexBuffer IndexBuffer { get; } = new IndexBuffer();

		/// <summary>A copy of the faces' subset numbers, written back by UnlockAttributeBuffer.</summary>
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
			Mesh mesh = new Mesh(numFaces, numVertices, options, vertexFormat, device);
			mesh.attributes = (int[])attributes.Clone();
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

		/// <summary>Loads the first Mesh of a text .x file: its vertex and face counts (a polygon of
		/// n corners makes n - 2 triangles), its vertex format (normals and texture coordinates when
		/// the file has them) and the texture names of its material list, with no materials when
		/// it has none. A missing file throws.</summary>
		public static Mesh FromFile(string filename, MeshFlags options, Device device, out ExtendedMaterial[] materials)
		{
			string text = File.ReadAllText(filename, Encoding.ASCII);
			if (!text.StartsWith("xof ") || text.Length < 16 || text.Substring(8, 4) != "txt ")
				throw new InvalidDataException("Not a text .x file: " + filename);
			XNode root = XNode.Parse(text.Substring(16));
			XNode meshNode = root.Find("Mesh");
			if (meshNode == null)
				throw new InvalidDataException("No Mesh in " + filename);

			List<string> v = meshNode.Values;
			int numVertices = int.Parse(v[0]);
			int k = 1 + 3 * numVertices;
			int numPolygons = int.Parse(v[k++]);
			int numFaces = 0;
			for (int p = 0; p < numPolygons; p++)
			{
				int corners = int.Parse(v[k]);
				numFaces += corners - 2;
				k += 1 + corners;
			}

			VertexFormats format = VertexFormats.Position;
			if (meshNode.Child("MeshNormals") != null)
				format |= VertexFormats.Normal;
			if (meshNode.Child("MeshTextureCoords") != null)
				format |= VertexFormats.Texture1;

			List<ExtendedMaterial> found = new List<ExtendedMaterial>();
			XNode list = meshNode.Child("MeshMaterialList");
			if (list != null)
			{
				foreach (XNode child in list.Children)
				{
					// A material is written in place or referenced by name: "{ name }".
					XNode material = child.Type == "{" ? root.FindNamed(child.Name) : child;
					if (material == null || material.Type != "Material")
						continue;
					ExtendedMaterial extended = new ExtendedMaterial();
					XNode texture = material.Child("TextureFilename");
					if (texture != null && texture.Values.Count > 0)
						extended.TextureFilename = texture.Values[0];
					found.Add(extended);
				}
			}
			materials = found.ToArray();
			return new Mesh(numFaces, numVertices, options, format, device);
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
