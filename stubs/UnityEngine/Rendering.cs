// Stand-in for UnityEngine (core, terrain and screen-capture modules): renderers, mesh filters, lights, terrain, gizmos, frame timings, screen capture.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
	#region Renderers
	/// <summary>
	/// Nothing is drawn: a renderer keeps its materials, shadow settings and property blocks. Reading material(s)
	/// gives this renderer its own copies the first time, as Unity does; sharedMaterial(s) are the assets themselves.
	/// </summary>
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = Array.Empty<Material>();
		[SerializeField] ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
		[SerializeField] uint m_RenderingLayerMask = 1;
		[NonSerialized] List<Material> _Instances;
		[NonSerialized] Dictionary<int, PropertySheet> _Blocks;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public ShadowCastingMode shadowCastingMode { get => m_CastShadows; set => m_CastShadows = value; }
		public uint renderingLayerMask { get => m_RenderingLayerMask; set => m_RenderingLayerMask = value; }

		#region Materials
		public Material sharedMaterial
		{
			get => m_Materials.Length > 0 ? m_Materials[0] : null;
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }

		Material Instanced(int inIndex)
		{
			Material m = m_Materials[inIndex];
			if (m == null || _Instances != null && _Instances.Contains(m)) return m;
			Material copy = new Material(m) { name = m.name + " (Instance)" };
			(_Instances ??= new List<Material>()).Add(copy);
			return m_Materials[inIndex] = copy;
		}
		public Material material
		{
			get => m_Materials.Length > 0 ? Instanced(0) : null;
			set => sharedMaterial = value;
		}
		public Material[] materials
		{
			get { for (int i = 0; i < m_Materials.Length; i++) Instanced(i); return (Material[])m_Materials.Clone(); }
			set => sharedMaterials = value;
		}
		#endregion

		#region Property blocks
		// One block per material index.
		public void SetPropertyBlock(MaterialPropertyBlock inBlock, int inMaterialIndex)
		{
			_Blocks ??= new Dictionary<int, PropertySheet>();
			if (inBlock == null) { _Blocks.Remove(inMaterialIndex); return; }
			PropertySheet s = new PropertySheet();
			s.CopyFrom(inBlock._Sheet);
			_Blocks[inMaterialIndex] = s;
		}
		public void GetPropertyBlock(MaterialPropertyBlock outBlock, int inMaterialIndex)
		{
			outBlock.Clear();
			if (_Blocks != null && _Blocks.TryGetValue(inMaterialIndex, out PropertySheet s)) outBlock._Sheet.CopyFrom(s);
		}
		#endregion

		/// <summary>Visible when enabled, active, and its position lies in the view of an enabled camera that renders its layer.</summary>
		public bool isVisible
		{
			get
			{
				if (!m_Enabled || !gameObject.activeInHierarchy) return false;
				Vector3 p = transform.position;
				foreach (Camera c in StubEngine.Find(typeof(Camera), false).Cast<Camera>())
				{
					if (!c.isActiveAndEnabled || (c.cullingMask & (1 << gameObject.layer)) == 0) continue;
					Vector3 v = c.WorldToViewportPoint(p);
					if (v.z >= c.nearClipPlane && v.z <= c.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField] Mesh m_Mesh;
		public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_FlipX, m_FlipY;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Color color { get => m_Color; set => m_Color = value; }
		public bool flipX { get => m_FlipX; set => m_FlipX = value; }
		public bool flipY { get => m_FlipY; set => m_FlipY = value; }
	}

	public sealed class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = { Vector3.zero, new Vector3(0, 0, 1) };
		[SerializeField] bool m_UseWorldSpace = true;
		public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
		/// <summary>Resizing keeps the existing points and adds zero points at the end.</summary>
		public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
		public void SetPosition(int inIndex, Vector3 inPosition) => m_Positions[inIndex] = inPosition;
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		[NonSerialized] Mesh _Instance;
		public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
		/// <summary>The first read gives this filter its own copy of the shared mesh, which then becomes the shared mesh.</summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh != null && m_Mesh != _Instance) m_Mesh = _Instance = m_Mesh.Copy();
				return m_Mesh;
			}
		}
	}
	#endregion

	#region Lights
	public enum LightType { Spot, Directional, Point, Rectangle, Disc }
	public enum LightShadows { None, Hard, Soft }

	/// <summary>Nothing is lit: a light keeps its settings.</summary>
	public sealed class Light : Behaviour
	{
		[field: SerializeField] public LightType type { get; set; } = LightType.Point;
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public float intensity { get; set; } = 1f;
		[field: SerializeField] public LightShadows shadows { get; set; } = LightShadows.None;
	}
	#endregion

	#region Terrain
	public sealed class TerrainLayer : Object
	{
		[field: SerializeField] public Texture2D diffuseTexture { get; set; }
		[field: SerializeField] public Vector2 tileSize { get; set; } = new Vector2(15, 15);
	}

	public sealed class TerrainData : Object
	{
		[SerializeField] TerrainLayer[] m_Layers = Array.Empty<TerrainLayer>();
		public TerrainLayer[] terrainLayers { get => (TerrainLayer[])m_Layers.Clone(); set => m_Layers = (TerrainLayer[])value.Clone(); }
	}

	/// <summary>Nothing is drawn: the terrain keeps its data and material.</summary>
	public sealed class Terrain : Behaviour
	{
		[field: SerializeField] public TerrainData terrainData { get; set; }
		[field: SerializeField] public Material materialTemplate { get; set; }
	}
	#endregion

	#region Editor drawing, frame timings, resolution scaling, screen capture
	/// <summary>Gizmos are drawn in the editor's scene view only: the colour is kept, drawing does nothing.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 inFrom, Vector3 inTo) { }
		public static void DrawWireSphere(Vector3 inCenter, float inRadius) { }
	}

	public struct FrameTiming
	{
		public double cpuFrameTime;
		public double gpuFrameTime;
	}

	/// <summary>
	/// There is no GPU here: a captured frame reports the frame's Time.unscaledDeltaTime, in milliseconds, as both
	/// its CPU and GPU time. Each frame is captured at most once; the latest captures come first.
	/// </summary>
	public static class FrameTimingManager
	{
		static readonly List<FrameTiming> sCaptured = new List<FrameTiming>();
		static int sLastFrame = -1;
		const int kKept = 16;

		public static void CaptureFrameTimings()
		{
			if (Time.frameCount < sLastFrame) sCaptured.Clear();
			if (sLastFrame == Time.frameCount || Time.frameCount == 0) return;
			sLastFrame = Time.frameCount;
			double ms = Time.unscaledDeltaTime * 1000.0;
			sCaptured.Insert(0, new FrameTiming { cpuFrameTime = ms, gpuFrameTime = ms });
			if (sCaptured.Count > kKept) sCaptured.RemoveAt(kKept);
		}

		public static uint GetLatestTimings(uint inNumFrames, FrameTiming[] outTimings)
		{
			uint n = (uint)Math.Min(Math.Min(inNumFrames, (uint)outTimings.Length), (uint)sCaptured.Count);
			for (int i = 0; i < n; i++) outTimings[i] = sCaptured[i];
			return n;
		}
	}

	/// <summary>Keeps the scale of the render buffers against the screen size.</summary>
	public static class ScalableBufferManager
	{
		public static float widthScaleFactor { get; private set; } = 1f;
		public static float heightScaleFactor { get; private set; } = 1f;
		public static void ResizeBuffers(float inWidthScale, float inHeightScale)
		{
			widthScaleFactor = Mathf.Clamp01(inWidthScale);
			heightScaleFactor = Mathf.Clamp01(inHeightScale);
		}
	}

	/// <summary>Nothing is rendered, so a screenshot is a black PNG of the screen's size.</summary>
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string inFilename)
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(inFilename));
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(inFilename, Png.Encode(Screen.width, Screen.height, new byte[Screen.width * Screen.height * 4], true));
		}
	}

	/// <summary>A plain PNG writer: 8-bit RGBA, one zlib stream, rows given bottom first as Unity stores them.</summary>
	internal static class Png
	{
		static uint[] sCrcTable;

		internal static byte[] Encode(int inWidth, int inHeight, byte[] inRGBA, bool inOpaque)
		{
			byte[] raw = new byte[inHeight * (inWidth * 4 + 1)];
			for (int y = 0; y < inHeight; y++)
			{
				int dst = y * (inWidth * 4 + 1), src = (inHeight - 1 - y) * inWidth * 4;
				raw[dst] = 0;
				Array.Copy(inRGBA, src, raw, dst + 1, inWidth * 4);
				if (inOpaque) for (int x = 0; x < inWidth; x++) raw[dst + 1 + x * 4 + 3] = 255;
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			byte[] ihdr = new byte[13];
			WriteBE(ihdr, 0, (uint)inWidth); WriteBE(ihdr, 4, (uint)inHeight);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", Array.Empty<byte>());
			return png.ToArray();
		}

		static void Chunk(Stream inStream, string inType, byte[] inData)
		{
			byte[] head = new byte[8];
			WriteBE(head, 0, (uint)inData.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)inType[i];
			inStream.Write(head);
			inStream.Write(inData);
			uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), inData, 0, inData.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			WriteBE(tail, 0, crc);
			inStream.Write(tail);
		}

		static uint Crc(uint inCrc, byte[] inData, int inStart, int inCount)
		{
			if (sCrcTable == null)
			{
				sCrcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					sCrcTable[n] = c;
				}
			}
			for (int i = inStart; i < inStart + inCount; i++) inCrc = sCrcTable[(inCrc ^ inData[i]) & 0xFF] ^ (inCrc >> 8);
			return inCrc;
		}

		static void WriteBE(byte[] outData, int inOffset, uint inValue)
		{
			outData[inOffset] = (byte)(inValue >> 24); outData[inOffset + 1] = (byte)(inValue >> 16);
			outData[inOffset + 2] = (byte)(inValue >> 8); outData[inOffset + 3] = (byte)inValue;
		}
	}
	#endregion
}
