/*
 * Scatters trash prefabs once, from Awake, by casting a fixed number of downward rays from random
 * points around this object and instantiating the prefab on each valid hit. Spawned objects are
 * parented to this object's parent. Hits on layer 10 are discarded, as are hits above the spawner
 * or above _MaximumHeight. Any mesh renderer on the spawner is hidden first.
 */
using UnityEngine;

public class pcTenement_TrashSpawner : MonoBehaviour {

	
	public float _SpawnRange = 2;
	public int _NumberOfRaycasts = 500;
    public bool _SpawnInCircleRadius = true;
    private float _UpwardsBuffer = 0.1f; //So the object doesn't spawn inside the ground
    public float _MaximumHeight = 1000;
    public LayerMask _LayerMask = 1;
    [Header("Debug")]
    public float _DebugDrawHeight = 10;
    private int _Raycasts;
    public GameObject _TrashPrefab;
	private MeshRenderer _MeshRenderer;

	// Use this for initialization
	private void Awake () {
		_MeshRenderer = GetComponent<MeshRenderer>();
		if(_MeshRenderer != null){
			_MeshRenderer.enabled = false;
		}
		SpawnRoutine();
	}

	void FindSpot()
    {

        // y holds the spawner's height so the square branch only needs to add x and z.
        Vector3 _xzOffset = new Vector3(
            Random.Range(-_SpawnRange, _SpawnRange), //x
            transform.position.y,
            Random.Range(-_SpawnRange, _SpawnRange) //z
            );
        RaycastHit hit;
        //Spawn In a circle
        if (_SpawnInCircleRadius)
        {
            // Only the xz part sets the direction, since y already holds the height; a zero xz
            // offset normalises to zero and puts the ray at the centre.
            var radDirection = new Vector3(_xzOffset.x, 0f, _xzOffset.z).normalized;
            // Distance is uniform along the radius, so points gather toward the centre of the
            // disc.
            var distance = Random.Range(0, _SpawnRange);
            _xzOffset = transform.position + radDirection * distance;
        }
        else
        {
            _xzOffset.x += transform.position.x;
            _xzOffset.z += transform.position.z;
        }

        if (Physics.Raycast(_xzOffset, Vector3.down, out hit, 100, _LayerMask)) //Shoot the ray downwards, from the above position
        {
            //Don't spawn within level geometry
            if (hit.collider.gameObject.layer == 10)
            {
                // A rejected or missed attempt is not retried, so fewer than _NumberOfRaycasts
                // objects can appear.
                return;
            }
            if (hit.point.y <= transform.position.y && hit.point.y <= _MaximumHeight)
            {
                //Determine Spawn Rotation offset
                Vector3 _rotation = new Vector3(Random.Range(-360, 360), Random.Range(-360, 360), Random.Range(-360, 360));
                // Random.Range with int arguments gives whole-degree rotations from -360 to 359
                // per axis.
                GameObject.Instantiate(_TrashPrefab, hit.point + Vector3.up * _UpwardsBuffer, Quaternion.Euler(_rotation), transform.parent);
            }
        }
	}

    void SpawnRoutine()
    {
        for (int i = 0; i < _NumberOfRaycasts; i++)
        {
            FindSpot();
        }
    }

}
