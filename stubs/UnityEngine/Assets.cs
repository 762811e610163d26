// Stand-in for UnityEngine (core module): asset types (textures, sprites, materials, shaders, fonts, text, meshes).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	#region Textures
	/// <summary>
	/// Asset types hold their data in managed memory with no GPU or importer behind them: textures
	/// keep a byte buffer, materials and property blocks share a property list keyed by name and
	/// id, and asset bundles are tracked by a hash of their data.
	/// </summary>
	public enum TextureFormat { RGBA32 = 4, R16 = 9 }

	public class Texture : Object
	{
		[SerializeField] internal int m_Width, m_Height;
		public virtual int width => m_Width;
		public virtual int height => m_Height;
	}

	/// <summary>A real pixel buffer in the texture's format; Apply has no GPU to upload to.</summary>
	public class Texture2D : Texture
	{
		[SerializeField] TextureFormat m_Format;
		[SerializeField] byte[] m_Data;

		public Texture2D(int inWidth, int inHeight, TextureFormat inFormat, bool mipChain) : this(inWidth, inHeight, inFormat, mipChain, false) { }
		public Texture2D(int inWidth, int inHeight, TextureFormat inFormat, bool mipChain, bool linear)
		{
			m_Width = inWidth;
			m_Height = inHeight;
			m_Format = inFormat;
			m_Data = new byte[inWidth * inHeight * BytesPerPixel(inFormat)];
		}
		Texture2D() { }

		static int BytesPerPixel(TextureFormat inFormat) => inFormat == TextureFormat.R16 ? 2 : 4;

		public Color GetPixel(int x, int y)
		{
			// Coordinates outside the texture are always clamped to the nearest edge pixel here,
			// unlike Unity, which clamps or repeats them by the texture's wrap mode (repeat by
			// default).
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			int i = (y * m_Width + x) * BytesPerPixel(m_Format);
			if (m_Format == TextureFormat.R16) return new Color((m_Data[i] | m_Data[i + 1] << 8) / 65535f, 0f, 0f, 1f);
			return new Color32(m_Data[i], m_Data[i + 1], m_Data[i + 2], m_Data[i + 3]);
		}

		public void SetPixel(int x, int y, Color inColor)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			int i = (y * m_Width + x) * BytesPerPixel(m_Format);
			if (m_Format == TextureFormat.R16)
			{
				int v = Mathf.RoundToInt(Mathf.Clamp01(inColor.r) * 65535f);
				m_Data[i] = (byte)v; m_Data[i + 1] = (byte)(v >> 8);
				return;
			}
			Color32 c = inColor;
			m_Data[i] = c.r; m_Data[i + 1] = c.g; m_Data[i + 2] = c.b; m_Data[i + 3] = c.a;
		}

		/// <summary>Uploads the pixels to the GPU in Unity; here the buffer is the only copy.</summary>
		public void Apply() { }
		public byte[] GetRawTextureData() => (byte[])m_Data.Clone();
		public void LoadRawTextureData(byte[] inData)
		{
			if (inData.Length < m_Data.Length) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
			Array.Copy(inData, m_Data, m_Data.Length);
		}
	}

	public sealed class Sprite : Object
	{
		[SerializeField] Texture2D m_Texture;
		[SerializeField] Rect m_Rect;
		[SerializeField] Vector2 m_Pivot;

		public static Sprite Create(Texture2D inTexture, Rect inRect, Vector2 inPivot)
			=> new Sprite { m_Texture = inTexture, m_Rect = inRect, m_Pivot = new Vector2(inPivot.x * inRect.width, inPivot.y * inRect.height) };
	}
	#endregion

	#region Shaders and materials
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sByName = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> sPropertyIDs = new Dictionary<string, int>();
		static readonly List<string> sPropertyNames = new List<string>();

		/// <summary>Shaders are known by name: the same name always gives the same shader.</summary>
		public static Shader Find(string inName)
		{
			// Any name gives a shader, created on its first request, unlike Unity, which returns
			// null for a shader name it does not know.
			if (!sByName.TryGetValue(inName, out Shader s) || s == null) sByName[inName] = s = new Shader { name = inName };
			return s;
		}
		internal static int PropertyToID(string inName)
		{
			if (!sPropertyIDs.TryGetValue(inName, out int id))
			{
				sPropertyIDs[inName] = id = sPropertyNames.Count;
				sPropertyNames.Add(inName);
			}
			return id;
		}
		internal static string PropertyName(int inID) => sPropertyNames[inID];
	}

	/// <summary>The property values of a material or a property block, kept as a serializable list keyed by name and id.</summary>
	[Serializable]
	internal sealed class PropertySheet
	{
		internal enum Kind { Float, Vector, Texture }

		[Serializable]
		internal sealed class Property
		{
			public string name;
			public int id;
			public Kind kind;
			public float value;
			public Vector4 vector;
			public Texture texture;
		}

		public List<Property> m_Properties = new List<Property>();

		internal Property Get(string inName, Kind inKind)
		{
			int id = Shader.PropertyToID(inName);
			foreach (Property p in m_Properties) if (p.id == id && p.kind == inKind) return p;
			return null;
		}
		internal Property Set(string inName, Kind inKind)
		{
			Property p = Get(inName, inKind);
			if (p == null) m_Properties.Add(p = new Property { name = inName, id = Shader.PropertyToID(inName), kind = inKind });
			return p;
		}
		internal bool Has(string inName) { int id = Shader.PropertyToID(inName); return m_Properties.Exists(p => p.id == id); }
		internal void CopyFrom(PropertySheet inOther)
		{
			m_Properties.Clear();
			foreach (Property p in inOther.m_Properties)
				m_Properties.Add(new Property { name = p.name, id = p.id, kind = p.kind, value = p.value, vector = p.vector, texture = p.texture });
		}

		internal static Vector4 ToVector(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		internal static Color ToColor(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
		internal void SetFloat(string inName, float inValue) => Set(inName, Kind.Float).value = inValue;
		internal float GetFloat(string inName) => Get(inName, Kind.Float)?.value ?? 0f;
		internal void SetVector(string inName, Vector4 inValue) => Set(inName, Kind.Vector).vector = inValue;
		internal Vector4 GetVector(string inName) => Get(inName, Kind.Vector)?.vector ?? Vector4.zero;
		internal void SetTexture(string inName, Texture inValue) => Set(inName, Kind.Texture).texture = inValue;
		internal Texture GetTexture(string inName) => Get(inName, Kind.Texture)?.texture;
	}

	/// <summary>
	/// A material keeps its shader, its property values and its keywords. A property exists once it was set
	/// (there is no shader source to declare it); Unity's "main color" is _BaseColor when the material has one, else _Color.
	/// </summary>
	public class Material : Object
	{
		[SerializeField] Shader m_Shader;
		[SerializeField] internal PropertySheet m_Sheet = new PropertySheet();
		[SerializeField] List<string> m_Keywords = new List<string>();

		public Material(Shader inShader) { m_Shader = inShader; name = inShader != null ? inShader.name : ""; }
		public Material(Material inSource)
		{
			m_Shader = inSource.m_Shader;
			m_Sheet.CopyFrom(inSource.m_Sheet);
			m_Keywords.AddRange(inSource.m_Keywords);
			name = inSource.name;
		}
		Material() { }

		public Shader shader { get => m_Shader; set => m_Shader = value; }
		string MainColorName => m_Sheet.Get("_BaseColor", PropertySheet.Kind.Vector) != null ? "_BaseColor" : "_Color";
		public Color color { get => GetColor(MainColorName); set => SetColor(MainColorName, value); }

		public bool HasProperty(string inName) => m_Sheet.Has(inName);
		public bool HasColor(string inName) => m_Sheet.Get(inName, PropertySheet.Kind.Vector) != null;
		public void SetFloat(string inName, float inValue) => m_Sheet.SetFloat(inName, inValue);
		public float GetFloat(string inName) => m_Sheet.GetFloat(inName);
		public void SetInt(string inName, int inValue) => m_Sheet.SetFloat(inName, inValue);
		public int GetInt(string inName) => (int)m_Sheet.GetFloat(inName);
		public void SetColor(string inName, Color inValue) => m_Sheet.SetVector(inName, PropertySheet.ToVector(inValue));
		public Color GetColor(string inName) => PropertySheet.ToColor(m_Sheet.GetVector(inName));
		public void SetVector(string inName, Vector4 inValue) => m_Sheet.SetVector(inName, inValue);
		public Vector4 GetVector(string inName) => m_Sheet.GetVector(inName);
		public void SetTexture(string inName, Texture inValue) => m_Sheet.SetTexture(inName, inValue);
		public Texture GetTexture(string inName) => m_Sheet.GetTexture(inName);
		/// <summary>Scale and offset live in the texture's _ST vector (xy scale, zw offset), scale (1, 1) when never set.</summary>
		public Vector2 GetTextureScale(string inName) { PropertySheet.Property p = m_Sheet.Get(inName + "_ST", PropertySheet.Kind.Vector); return p != null ? new Vector2(p.vector.x, p.vector.y) : Vector2.one; }
		public Vector2 GetTextureOffset(string inName) { PropertySheet.Property p = m_Sheet.Get(inName + "_ST", PropertySheet.Kind.Vector); return p != null ? new Vector2(p.vector.z, p.vector.w) : Vector2.zero; }

		public void EnableKeyword(string inKeyword) { if (!m_Keywords.Contains(inKeyword)) m_Keywords.Add(inKeyword); }
		public bool IsKeywordEnabled(string inKeyword) => m_Keywords.Contains(inKeyword);
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly PropertySheet _Sheet = new PropertySheet();
		internal void Clear() => _Sheet.m_Properties.Clear();
		public void SetFloat(string inName, float inValue) => _Sheet.SetFloat(inName, inValue);
		public float GetFloat(string inName) => _Sheet.GetFloat(inName);
		public void SetInt(string inName, int inValue) => _Sheet.SetFloat(inName, inValue);
		public void SetColor(string inName, Color inValue) => _Sheet.SetVector(inName, PropertySheet.ToVector(inValue));
		public Color GetColor(string inName) => PropertySheet.ToColor(_Sheet.GetVector(inName));
		public void SetVector(string inName, Vector4 inValue) => _Sheet.SetVector(inName, inValue);
		public Vector4 GetVector(string inName) => _Sheet.GetVector(inName);
	}
	#endregion

	#region Fonts, text and meshes
	public class Font : Object { }

	public class TextAsset : Object
	{
		[SerializeField] byte[] m_Bytes = Array.Empty<byte>();
		public TextAsset() { }
		public TextAsset(string inText) { m_Bytes = Encoding.UTF8.GetBytes(inText ?? ""); }
		public string text => Encoding.UTF8.GetString(m_Bytes);
	}

	public sealed class Mesh : Object
	{
		[SerializeField] Vector3[] m_Vertices = Array.Empty<Vector3>();
		[SerializeField] Bounds m_Bounds;

		/// <summary>A copy of the vertex array; setting it recalculates the bounds.</summary>
		public Vector3[] vertices
		{
			get => (Vector3[])m_Vertices.Clone();
			set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); }
		}
		internal Bounds bounds => m_Bounds;
		void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			m_Bounds = b;
		}
		internal Mesh Copy() => new Mesh { name = name + " Instance", m_Vertices = (Vector3[])m_Vertices.Clone(), m_Bounds = m_Bounds };
	}
	#endregion

	#region Asset bundles
	/// <summary>
	/// There is no bundle reader here: data that starts with the UnityFS signature loads as a bundle holding no assets;
	/// other data fails as Unity's does. The same data cannot be loaded twice until its bundle is unloaded
	/// (or the engine is reset, which destroys every loaded object).
	/// </summary>
	public sealed class AssetBundle : Object
	{
		static readonly Dictionary<string, AssetBundle> sLoaded = new Dictionary<string, AssetBundle>();
		string _Key;

		public static AssetBundle LoadFromMemory(byte[] inBinary)
		{
			if (inBinary == null || inBinary.Length < 7 || Encoding.ASCII.GetString(inBinary, 0, 7) != "UnityFS")
			{
				Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
				return null;
			}
			string key = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(inBinary));
			if (sLoaded.TryGetValue(key, out AssetBundle other) && other != null)
			{
				Debug.LogError("The AssetBundle 'Memory' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			AssetBundle b = new AssetBundle { _Key = key, name = "Memory" };
			StubEngine.Register(b);
			sLoaded[key] = b;
			return b;
		}

		/// <summary>The data is already in memory, so the request is done when it is returned.</summary>
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] inBinary)
		{
			AssetBundleCreateRequest r = new AssetBundleCreateRequest { assetBundle = LoadFromMemory(inBinary) };
			r.Complete();
			return r;
		}

		/// <summary>
		/// The flag is ignored because the bundle holds no assets, whereas in Unity true also
		/// destroys the objects that were loaded from it.
		/// </summary>
		public void Unload(bool inUnloadAllLoadedObjects)
		{
			sLoaded.Remove(_Key);
			DestroyImmediate(this);
		}
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}
	#endregion
}
