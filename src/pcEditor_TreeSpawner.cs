/*
 * Editor context-menu tool that scatters tree prefabs over a grid on a rectangle centered on this
 * object. Each jittered grid point casts a ray down from a fixed world height, and a random prefab
 * is placed where it lands on the chosen floor collider. Spawning first removes every child of the
 * container, which falls back to this transform.
 */
using UnityEngine;


public class pcEditor_TreeSpawner : MonoBehaviour
{
	public int _MaxTrees = 10000;
	public float _AreaWidth = 100;
	public float _AreaDepth = 100;
	public float _HeightStart = 20;
	[Header("Spawn Spacing")]
	public Vector2 _Spacing = new Vector2(3.0f, 3.0f);
	public float _SpacingRandomness = 0.25f;
	public Transform _ContainerTransform;
	public Collider _FloorPlaneCollider;
	public GameObject[] _TreePrefabs;
	[Header("Scale")]
	public bool _RandomizeScale = true;
	public float _ScaleMin = 1.0f;
	public float _ScaleMax = 1.25f;

	[ContextMenu("Clear Trees")]
	public void EditorClearTrees()
	{
		Transform t = this._ContainerTransform ? this._ContainerTransform : this.transform;

		// Each pass unparents and destroys the first child, so childCount drops every pass; the
		// large counter only caps the loop.
		for (int i = 99999999; t.childCount > 0 && i > 0; i--)
		{
			Transform child = t.GetChild(0);
			child.SetParent(null);
			child.gameObject.SetActive(false);
			DestroyImmediate(child.gameObject);
		}
	}

	[ContextMenu("Spawn Trees")]
	public void EditorSpawnTrees()
	{
		this.EditorClearTrees();

		Transform t = this._ContainerTransform ? this._ContainerTransform : this.transform;
		int floorColliderInstanceID = this._FloorPlaneCollider.GetInstanceID();
		Vector3 treeOrigin = this.transform.position;
		int maxIterations = _MaxTrees;
		// Both edges are included: width 100 and spacing 3 give x from -50 to 49, which is 34
		// columns.
		for (float x = -_AreaWidth / 2f; x <= _AreaWidth / 2f; x += _Spacing.x)
		{
			for (float z = -_AreaDepth / 2f; z <= _AreaDepth / 2f; z += _Spacing.y)
			{
				Vector3 pos = new Vector3(x + treeOrigin.x, _HeightStart, z + treeOrigin.z);
				// Jitter is a fraction of the spacing: 0.25 with spacing 3 shifts a point by up to
				// 0.75 either way.
				pos.x += Random.Range(-_SpacingRandomness, _SpacingRandomness) * _Spacing.x;
				pos.z += Random.Range(-_SpacingRandomness, _SpacingRandomness) * _Spacing.y;

				RaycastHit hitInfo = default(RaycastHit);
				// The ray starts at HeightStart and reaches twice that, so ground is found between
				// HeightStart and minus HeightStart; a hit on any other collider skips the point.
				if (Physics.Raycast(new Ray(pos, Vector3.down), out hitInfo, (_HeightStart * 2))
				    && hitInfo.colliderInstanceID == floorColliderInstanceID)
				{
					GameObject spawnedTree = (GameObject)Instantiate(this._TreePrefabs[Random.Range(0, this._TreePrefabs.Length)], t);
					spawnedTree.transform.position = hitInfo.point;
					if (_RandomizeScale)
					{
						spawnedTree.transform.localScale *= Random.Range(_ScaleMin, _ScaleMax);
					}
				}

				// Every grid point is counted, hit or not, so MaxTrees caps points tried rather
				// than trees placed.
				if (maxIterations-- <= 0)
				{
					Debug.LogError("Max Iterations reached!");
					return;
				}
			}
		}
	}
}
