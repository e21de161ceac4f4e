// Stand-in for the Unity engine (UnityEngine): SystemInfo, answered from this machine (name, model,
// operating system, processors, memory); there is no renderer, so the graphics answers describe a
// null graphics device without render-texture or image-effect support.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	/// <summary>What the device is: read from the machine the program runs on.</summary>
	public static class SystemInfo
	{
		static string ms_sDeviceModel;

		public static string deviceName { get { return Environment.MachineName; } }

		/// <summary>The machine's maker and model as its firmware reports them (DMI or device tree).</summary>
		public static string deviceModel
		{
			get
			{
				if (ms_sDeviceModel == null)
				{
					string sVendor = ReadLine("/sys/class/dmi/id/sys_vendor");
					string sProduct = ReadLine("/sys/class/dmi/id/product_name") ?? ReadLine("/proc/device-tree/model");
					ms_sDeviceModel = sProduct == null ? "Unknown" : (sVendor != null ? sVendor + " " + sProduct : sProduct);
				}
				return ms_sDeviceModel;
			}
		}

		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

		public static int processorCount { get { return Environment.ProcessorCount; } }

		/// <summary>Memory in megabytes.</summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }

		static string ReadLine(string sPath)
		{
			try
			{
				if (!File.Exists(sPath)) return null;
				string s = File.ReadAllText(sPath).Trim('\0', ' ', '\n', '\r', '\t');
				return s.Length > 0 ? s : null;
			}
			catch (IOException) { return null; }
			catch (UnauthorizedAccessException) { return null; }
		}
	}
}
