// Stand-in for UnityEngine (core module): asset types (textures, sprites, materials, shaders, fonts, text, meshes).
using System;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public sealed class Sprite : Object { }
	public class Shader : Object { }
	public class Material : Object { }
	public class Font : Object { }
	public class TextAsset : Object { }
	public sealed class Mesh : Object { }
}
