// Stand-in for the Unity engine (UnityEngine): Application (the platform is Android, the data folder is
// the host's, LoadLevel through the host, Quit noted for the host, CaptureScreenshot writes a blank PNG
// of the screen's size), RuntimePlatform and NetworkReachability.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>The platform the player runs on.</summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	/// <summary>How the device reaches the internet.</summary>
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	/// <summary>The running player: platform, paths, levels, frame rate, quitting.</summary>
	public static class Application
	{
		internal static bool m_bQuitRequested;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		/// <summary>Where the game may write its files: the host's data folder.</summary>
		public static string persistentDataPath { get { return UnityHost.DataFolder; } }

		/// <summary>Where the game's own data lies: the folder of the running program.</summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); } }

		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static int targetFrameRate { get; set; } = -1;

		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>Replaces the scene with the level registered under that name (at the end of the frame).</summary>
		public static void LoadLevel(string name) { UnityHost.LoadLevel(name); }

		/// <summary>Asks the player to close; the host reads UnityHost.QuitRequested.</summary>
		public static void Quit() { m_bQuitRequested = true; }

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }

		/// <summary>Writes the screen as a PNG, superSize times its size, into the data folder (a relative
		/// name) or at the path given. Nothing is drawn, so the picture is blank (black).</summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int nScale = Math.Max(1, superSize);
			string sPath = Path.Combine(persistentDataPath, filename);
			string sDir = Path.GetDirectoryName(sPath);
			if (!string.IsNullOrEmpty(sDir)) Directory.CreateDirectory(sDir);
			File.WriteAllBytes(sPath, BlankPng(Screen.width * nScale, Screen.height * nScale));
		}

		// ---- a blank RGB PNG: signature, IHDR, one zlib IDAT of black rows, IEND ----

		internal static byte[] BlankPng(int nWidth, int nHeight)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

			byte[] ihdr = new byte[13];
			PutInt(ihdr, 0, nWidth);
			PutInt(ihdr, 4, nHeight);
			ihdr[8] = 8;	// bits per sample
			ihdr[9] = 2;	// colour type: RGB
			WriteChunk(png, "IHDR", ihdr);

			MemoryStream idat = new MemoryStream();
			using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + nWidth * 3];		// filter byte 0, then black pixels
				for (int y = 0; y < nHeight; y++) z.Write(row, 0, row.Length);
			}
			WriteChunk(png, "IDAT", idat.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PutInt(byte[] buf, int nAt, int nValue)
		{
			buf[nAt] = (byte)(nValue >> 24);
			buf[nAt + 1] = (byte)(nValue >> 16);
			buf[nAt + 2] = (byte)(nValue >> 8);
			buf[nAt + 3] = (byte)nValue;
		}

		static void WriteChunk(Stream s, string sType, byte[] data)
		{
			byte[] head = new byte[8];
			PutInt(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)sType[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			crc = Crc(crc, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length);
			byte[] tail = new byte[4];
			PutInt(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
			s.Write(tail, 0, 4);
		}

		static uint Crc(uint crc, byte[] buf, int nStart, int nCount)
		{
			for (int i = nStart; i < nStart + nCount; i++)
			{
				crc ^= buf[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}

		internal static void Reset()
		{
			m_bQuitRequested = false;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
			loadedLevelName = "";
		}
	}
}
