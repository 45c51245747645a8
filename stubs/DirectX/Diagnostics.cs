// Stands in for Managed DirectX 1.1 (assembly Microsoft.DirectX.Diagnostics): the DxDiag system
// information. The renderer is not rebuilt here and draws nothing; this answers the DirectX
// version the stand-in implements, 9.0c.
using System.Collections.Generic;

namespace Microsoft.DirectX.Diagnostics
{
	public class Container
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		Dictionary<string, Container> children = new Dictionary<string, Container>();

		public Container(bool allowWhql)
		{
			Container systemInfo = new Container();
			systemInfo.properties["dwDirectXVersionMajor"] = 9;
			systemInfo.properties["dwDirectXVersionMinor"] = 0;
			systemInfo.properties["szDirectXVersionLetter"] = "c";
			children["DxDiag_SystemInfo"] = systemInfo;
		}

		Container()
		{
		}

		public ContainerData GetContainer(string name)
		{
			return new ContainerData(name, children[name]);
		}

		public PropertyData GetProperty(string propName)
		{
			return new PropertyData(propName, properties[propName]);
		}
	}

	public struct ContainerData
	{
		internal ContainerData(string name, Container container)
		{
			Name = name;
			Container = container;
		}

		public string Name { get; }
		public Container Container { get; }
	}

	public struct PropertyData
	{
		internal PropertyData(string name, object data)
		{
			Name = name;
			Data = data;
		}

		public string Name { get; }
		public object Data { get; }
	}
}
