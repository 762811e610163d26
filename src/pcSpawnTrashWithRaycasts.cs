using UnityEngine;

/// <summary>
/// This script is used to spawn trash objects to the ground using raycasts and 
/// is currently called on awake, but you can edit it to be called by script or a 
/// scriptable event.
/// </summary>
public class pcSpawnTrashWithRaycasts : MonoBehaviour
{
    public float _SpawnRange = 2f;

    public int _NumberOfRaycasts = 500;

    public bool _SpawnInCircleRadius = true;

    private int _Raycasts;

    private float _UpwardsBuffer = .1f;

    public float _MaximumHeight = 1000f;

    public GameObject _TrashPrefab;

    public LayerMask _LayerMask = 1;

    [Header("Debug")]
    public float _DebugDrawHeight = 10f;

    private MeshRenderer _MeshRenderer;

    private void Awake()
    {
        _MeshRenderer = GetComponent<MeshRenderer>();
        if (_MeshRenderer != null)
        {
            _MeshRenderer.enabled = false;
        }

        // Trash is scattered once, here on Awake, so later changes to the range or count only
        // affect the next load.
        SpawnRoutine();
    }

    private void Update()
    {
    }

    private void FindSpot()
    {
        Vector3 spotPos = new Vector3(Random.Range(-_SpawnRange, _SpawnRange), 
            0f, Random.Range(-_SpawnRange, _SpawnRange));
        RaycastHit hit;

        //Easiest way to create a venn diagram effect in my opinion, but there is more than one way to do it. 
        if (_SpawnInCircleRadius)
        {
            // The random square point is normalized to a direction and then scaled by a fresh
            // random radius, so spots land inside a circle of _SpawnRange around this object
            // instead of filling the square corners.
            Vector3 newSpot = spotPos.normalized;
            float radiusMul = Random.Range(0, _SpawnRange);
            spotPos = transform.position + (newSpot * radiusMul);
        }
        else
        {
            spotPos += transform.position;
        }

        // The ray starts at this object's height and reaches at most 100 units down, so ground
        // lower than that never receives trash.
        if (Physics.Raycast(spotPos, Vector3.down, out hit, 100f, _LayerMask))
        {

            if(hit.collider.gameObject.layer == 10)
            {
                return;
            }

            //Prevents spawning up high
            if(hit.point.y <= transform.position.y && hit.point.y <= _MaximumHeight)
            {
                Vector3 euler = new Vector3(Random.Range(-360, 360), 
                    Random.Range(-360, 360), Random.Range(-360, 360));

                // Trash is lifted by _UpwardsBuffer so it does not start inside the surface it
                // landed on.
                Instantiate(_TrashPrefab, 
                    hit.point + Vector3.up * _UpwardsBuffer, Quaternion.Euler(euler));
            }
        }
    }

    private void SpawnRoutine()
    {
        for(int i = 0; i < _NumberOfRaycasts; i++)
        {
            FindSpot();
        }
    }
}
