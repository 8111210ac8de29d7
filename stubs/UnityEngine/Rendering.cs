// Stand-in for the Unity engine: renderers, materials, meshes, sprites, TextMesh; value holders that draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material _material;
		private Material[] _materials;

		public bool enabled = true;
		public int sortingOrder;

		// A renderer with no material gets a blank one, so colour and property writes land somewhere.
		public Material material
		{
			get
			{
				if (_material == null)
					_material = new Material { name = "Default-Material" };
				return _material;
			}
			set
			{
				_material = value;
				_materials = null;
			}
		}

		public Material sharedMaterial => _material;

		public Material[] materials
		{
			get { return _materials ?? new[] { material }; }
			set
			{
				_materials = value;
				_material = value != null && value.Length > 0 ? value[0] : null;
			}
		}

		// A clone gets its own material instances, as Renderer.material hands out in Unity.
		internal override void ResetEngineState()
		{
			if (_material != null)
				_material = new Material(_material);
			if (_materials != null)
			{
				_materials = (Material[])_materials.Clone();
				for (int i = 0; i < _materials.Length; i++)
					if (_materials[i] != null)
						_materials[i] = i == 0 && _material != null ? _material : new Material(_materials[i]);
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public int positionCount;

		/// <summary>
		/// The position is dropped here, while Unity keeps it for GetPosition and drawing.
		/// </summary>
		public void SetPosition(int index, Vector3 position) { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureOffset;

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTextureOffset = source.mainTextureOffset;
		}

		internal Material() { }

		/// <summary>
		/// The value is dropped here, while Unity stores it on the material for GetFloat and the
		/// shader.
		/// </summary>
		public void SetFloat(string name, float value) { }
	}

	public class Sprite : Object { }

	public class Font : Object { }

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;

		public Mesh sharedMesh => mesh;
	}

	public class Mesh : Object
	{
		private List<int[]> _subMeshes = new List<int[]> { new int[0] };

		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];

		public int subMeshCount
		{
			get { return _subMeshes.Count; }
			set
			{
				while (_subMeshes.Count < value)
					_subMeshes.Add(new int[0]);
				if (value < _subMeshes.Count)
					_subMeshes.RemoveRange(value, _subMeshes.Count - value);
			}
		}

		// All submeshes' triangles, one after another.
		public int[] triangles
		{
			get
			{
				var all = new List<int>();
				foreach (int[] sub in _subMeshes)
					all.AddRange(sub);
				return all.ToArray();
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			_subMeshes[submesh] = (int[])triangles.Clone();
		}

		public void RecalculateNormals() { }
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}
}
