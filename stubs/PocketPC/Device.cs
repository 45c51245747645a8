// Stand-in for the handheld Pocket PC that the program reaches through the desktop's sync
// service. The handheld is a device and is not rebuilt: its storage is a folder on this machine,
// named by the environment variable ALRITRA_PPC_DIR (by default "PocketPC" in the user's home
// folder). The device is connected while that folder exists. Device paths such as
// "\My Documents\file.dat" are taken relative to that folder.
using System;
using System.IO;

namespace Handheld
{
	public class Device
	{
		public static string Root
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("ALRITRA_PPC_DIR");
				if (String.IsNullOrEmpty(dir))
				{
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PocketPC");
				}
				return dir;
			}
		}

		public bool Connected
		{
			get { return Directory.Exists(Root); }
		}

		/// <summary>
		/// The device path of the handheld's "My Documents" folder.
		/// </summary>
		public string GetMyDocuments()
		{
			return @"\My Documents";
		}

		/// <summary>
		/// Copies a local file to the device. An existing file is kept, and IOException thrown,
		/// unless overwrite is set.
		/// </summary>
		public void CopyFileToDevice(string localFile, string devicePath, bool overwrite)
		{
			string target = Path.Combine(Root, devicePath.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(localFile, target, overwrite);
		}
	}
}
