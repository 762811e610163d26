/*
 * Scatters trash prefabs once, from Awake, by casting a fixed number of rays straight down from
 * random points around this object and instantiating the prefab wherever a ray hits valid ground.
 * Any mesh renderer on the spawner is hidden first. Spawned objects get no parent.
 */
using UnityEngine;

public class pcSpawnTrashWithRaycasts_IncludeBoundary : MonoBehaviour {

	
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
	
	// Update is called once per frame
    private void Update()
    {
    }

    void FindSpot()
    {
        Vector3 _xzOffset = new Vector3(
            Random.Range(-_SpawnRange, _SpawnRange), //x
            0f,
            Random.Range(-_SpawnRange, _SpawnRange) //z
            );
        RaycastHit hit;
        //Spawn In a circle
        if (_SpawnInCircleRadius)
        {
            // The direction comes from the square offset with y = 0, so every ray starts at this
            // object's height.
            var radDirection = _xzOffset.normalized;
            // Distance is uniform along the radius, so spawn points gather toward the centre
            // instead of spreading evenly over the disc.
            var distance = Random.Range(0, _SpawnRange);
            _xzOffset = transform.position + radDirection * distance;
        }
        else
        {
            _xzOffset += transform.position;
        }
        // The ray only looks 100 units down, so ground more than 100 units below this object is
        // never found.
        if (Physics.Raycast(_xzOffset, Vector3.down, out hit, 100, _LayerMask)) //Shoot the ray downwards, from the above position
        {
            // _MaximumHeight is compared with the world y of the hit.
            if (hit.point.y <= transform.position.y && hit.point.y <= _MaximumHeight)
            {
                //Determine Spawn Rotation offset
                Vector3 _rotation = new Vector3(Random.Range(-360, 360), Random.Range(-360, 360), Random.Range(-360, 360));
                // Random.Range with int arguments yields whole degrees from -360 to 359 on each
                // axis.
                GameObject.Instantiate(_TrashPrefab, hit.point + Vector3.up * _UpwardsBuffer, Quaternion.Euler(_rotation), null);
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
