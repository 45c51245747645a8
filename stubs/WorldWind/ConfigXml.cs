// Stands in for the World Wind globe engine's configuration readers: the values and element lookups
// shared by WorldXmlDescriptor (the world file, Config\Earth.xml) and LayerSet (the layer-set files).
// Every item is a child element named like the member that reads it, holding its value as text;
// numbers and booleans are written as in XML (invariant culture, true/false).
using System.Xml;

namespace WorldWind.Configuration
{
	public class SchemaString
	{
		public string Value;

		internal SchemaString(string text)
		{
			Value = text;
		}

		public override string ToString()
		{
			return Value;
		}
	}

	public class SchemaBoolean
	{
		public bool Value;

		internal SchemaBoolean(string text)
		{
			Value = XmlConvert.ToBoolean(text.Trim());
		}

		public bool BoolValue()
		{
			return Value;
		}
	}

	public class SchemaInt
	{
		public int Value;

		internal SchemaInt(string text)
		{
			Value = XmlConvert.ToInt32(text.Trim());
		}
	}

	public class SchemaDecimal
	{
		public double Value;

		internal SchemaDecimal(string text)
		{
			Value = XmlConvert.ToDouble(text.Trim());
		}

		public double DoubleValue()
		{
			return Value;
		}
	}

	/// <summary>
	/// Child element lookups. A missing element that is read anyway throws, which makes the file
	/// invalid for its caller.
	/// </summary>
	internal static class Elements
	{
		internal static XmlNode LoadRoot(string filename)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(filename);
			return doc.DocumentElement;
		}

		internal static bool Has(XmlNode node, string name)
		{
			return node[name] != null;
		}

		internal static XmlNode Get(XmlNode node, string name)
		{
			XmlNode child = node[name];
			if (child == null)
				throw new XmlException(string.Format("<{0}> has no <{1}>", node.Name, name));
			return child;
		}

		internal static string Text(XmlNode node, string name)
		{
			return Get(node, name).InnerText;
		}

		internal static int Count(XmlNode node, string name)
		{
			return node.SelectNodes(name).Count;
		}

		internal static XmlNode At(XmlNode node, string name, int index)
		{
			return node.SelectNodes(name)[index];
		}
	}
}
