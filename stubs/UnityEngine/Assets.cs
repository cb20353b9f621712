// Part of the stand-in for the Unity engine: the asset classes (textures, materials, shaders, meshes, fonts,
// scriptable objects, asset bundles). Nothing is drawn; these keep the values the game gives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		public Texture()
		{
		}

		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }

		// There is no graphics device, so no native texture.
		public int GetNativeTextureID()
		{
			return 0;
		}
	}

	public class Texture2D : Texture
	{
		private Color[] m_aPixels;

		// A placeholder texture (Resources.Load of art that is not here) has no pixels.
		public Texture2D() : this(0, 0)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Resize(width, height);
		}

		public TextureFormat format { get; private set; }

		// New blank pixels of the given size.
		private void Resize(int iWidth, int iHeight)
		{
			width = Math.Max(iWidth, 0);
			height = Math.Max(iHeight, 0);
			m_aPixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				m_aPixels[y * width + x] = color;
		}

		// Pixels live in memory only; there is nothing to upload.
		public void Apply()
		{
		}

		// Nothing is rendered, so the screen reads back as opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
			}
		}

		// Takes the size from a PNG header; the pixels are not decoded and stay blank.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
				return false;
			Resize(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
			return true;
		}

		// A real PNG (8-bit RGBA, no filtering) of the texture's pixels.
		public byte[] EncodeToPNG()
		{
			MemoryStream pRaw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)	// PNG rows go top down, texture rows bottom up
			{
				pRaw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color32 c = m_aPixels[y * width + x];
					pRaw.WriteByte(c.r);
					pRaw.WriteByte(c.g);
					pRaw.WriteByte(c.b);
					pRaw.WriteByte(c.a);
				}
			}
			MemoryStream pCompressed = new MemoryStream();
			using (ZLibStream pZLib = new ZLibStream(pCompressed, CompressionLevel.Optimal, true))
				pRaw.WriteTo(pZLib);

			MemoryStream pPng = new MemoryStream();
			pPng.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] aHeader = new byte[13];
			WriteBigEndian(aHeader, 0, width);
			WriteBigEndian(aHeader, 4, height);
			aHeader[8] = 8;		// bit depth
			aHeader[9] = 6;		// colour type: RGBA
			WritePngChunk(pPng, "IHDR", aHeader);
			WritePngChunk(pPng, "IDAT", pCompressed.ToArray());
			WritePngChunk(pPng, "IEND", new byte[0]);
			return pPng.ToArray();
		}

		private static void WritePngChunk(Stream pStream, string sType, byte[] aData)
		{
			byte[] aLength = new byte[4];
			WriteBigEndian(aLength, 0, aData.Length);
			pStream.Write(aLength, 0, 4);
			byte[] aTypeAndData = new byte[4 + aData.Length];
			Encoding.ASCII.GetBytes(sType, 0, 4, aTypeAndData, 0);
			Array.Copy(aData, 0, aTypeAndData, 4, aData.Length);
			pStream.Write(aTypeAndData, 0, aTypeAndData.Length);
			byte[] aCrc = new byte[4];
			WriteBigEndian(aCrc, 0, (int)Crc32(aTypeAndData));
			pStream.Write(aCrc, 0, 4);
		}

		private static uint Crc32(byte[] aData)
		{
			uint uCrc = 0xFFFFFFFF;
			foreach (byte b in aData)
			{
				uCrc ^= b;
				for (int k = 0; k < 8; k++)
					uCrc = (uCrc & 1) != 0 ? 0xEDB88320 ^ (uCrc >> 1) : uCrc >> 1;
			}
			return ~uCrc;
		}

		private static void WriteBigEndian(byte[] aBuffer, int iOffset, int iValue)
		{
			aBuffer[iOffset] = (byte)(iValue >> 24);
			aBuffer[iOffset + 1] = (byte)(iValue >> 16);
			aBuffer[iOffset + 2] = (byte)(iValue >> 8);
			aBuffer[iOffset + 3] = (byte)iValue;
		}

		private static int ReadBigEndian(byte[] aBuffer, int iOffset)
		{
			return (aBuffer[iOffset] << 24) | (aBuffer[iOffset + 1] << 16) | (aBuffer[iOffset + 2] << 8) | aBuffer[iOffset + 3];
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture()
		{
		}

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture active { get; set; }
	}

	public class Shader : Object
	{
		public Shader()
		{
		}

		// Shaders are not compiled here; Find gives a named placeholder.
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, Texture> m_mapTextures = new Dictionary<string, Texture>();

		public Material()
		{
		}

		// Unity compiles the shader text; here it only names the shader.
		public Material(string contents)
		{
			shader = new Shader();
			shader.name = contents;
		}

		public Shader shader { get; set; }

		public Texture mainTexture
		{
			get
			{
				Texture texture;
				return m_mapTextures.TryGetValue("_MainTex", out texture) ? texture : null;
			}
			set { SetTexture("_MainTex", value); }
		}

		// Colours and texture scales only affect drawing, which does not happen here.
		public void SetColor(string propertyName, Color color)
		{
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_mapTextures[propertyName] = texture;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
		}

		// Nothing is drawn.
		public bool SetPass(int pass)
		{
			return true;
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
	}

	public class Mesh : Object
	{
		private Vector3[] m_aVertices = new Vector3[0];
		private List<int[]> m_vSubMeshes = new List<int[]> { new int[0] };

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_aVertices.Clone(); }
			set { m_aVertices = (Vector3[])value.Clone(); }
		}

		public int vertexCount { get { return m_aVertices.Length; } }
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; private set; }
		public int subMeshCount { get { return m_vSubMeshes.Count; } }

		// Setting the triangles makes them the only sub-mesh.
		public int[] triangles
		{
			get
			{
				List<int> vAll = new List<int>();
				foreach (int[] aSub in m_vSubMeshes)
					vAll.AddRange(aSub);
				return vAll.ToArray();
			}
			set
			{
				m_vSubMeshes = new List<int[]> { (int[])value.Clone() };
			}
		}

		public void Clear()
		{
			m_aVertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			m_vSubMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_aVertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_aVertices[0], Vector3.zero);
			foreach (Vector3 v in m_aVertices)
				b.Encapsulate(v);
			bounds = b;
		}

		// Vertices are appended as they are (transforms are not applied); each source sub-mesh becomes a sub-mesh
		// of its own unless mergeSubMeshes.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> vVertices = new List<Vector3>();
			List<int[]> vSubMeshes = new List<int[]>();
			List<int> vMerged = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null)
					continue;
				int iOffset = vVertices.Count;
				vVertices.AddRange(ci.mesh.m_aVertices);
				int[] aSub = ci.subMeshIndex < ci.mesh.m_vSubMeshes.Count ? ci.mesh.m_vSubMeshes[ci.subMeshIndex] : new int[0];
				int[] aShifted = new int[aSub.Length];
				for (int i = 0; i < aSub.Length; i++)
					aShifted[i] = aSub[i] + iOffset;
				if (mergeSubMeshes)
					vMerged.AddRange(aShifted);
				else
					vSubMeshes.Add(aShifted);
			}
			if (mergeSubMeshes || vSubMeshes.Count == 0)
				vSubMeshes = new List<int[]> { vMerged.ToArray() };
			m_aVertices = vVertices.ToArray();
			m_vSubMeshes = vSubMeshes;
			RecalculateBounds();
		}
	}

	public class Font : Object
	{
		public Font()
		{
		}
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
		}
	}

	// A downloaded bundle: the text files of an archive (see WWW.LoadFromCacheOrDownload).
	public class AssetBundle : Object
	{
		Dictionary<string, byte[]> m_mapFiles = new Dictionary<string, byte[]>();

		public AssetBundle()
		{
		}

		internal AssetBundle(Dictionary<string, byte[]> files)
		{
			m_mapFiles = files;
		}

		// The named text asset; the archive holds nothing else, so other types are not found.
		public Object Load(string name, Type type)
		{
			byte[] aData;
			if (!type.IsAssignableFrom(typeof(TextAsset)) || !m_mapFiles.TryGetValue(name, out aData))
				return null;
			return new TextAsset(name, aData);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
