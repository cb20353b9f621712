// Part of the stand-in for the Unity engine: SystemInfo. The machine's processor and memory are reported;
// there is no graphics device, so the graphics values are those of a null device.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		// Stable for a machine and user: a hash of their names.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static string deviceModel { get { return "PC"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

		public static int graphicsMemorySize { get { return 0; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static int graphicsPixelFillrate { get { return 0; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsVertexPrograms { get { return false; } }

		public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
		{
			return false;
		}
	}
}
