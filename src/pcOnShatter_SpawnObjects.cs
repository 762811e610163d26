/*
 * At Start, prepares a random number of hidden copies of the given prefabs under this object. On
 * the first MsgShattering, it detaches them, places them at this object's position and launches
 * any that have a rigidbody.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcOnShatter_SpawnObjects : MonoBehaviour
{
    public GameObject[] _Prefabs;

    public int _SpawnCountMin = 1;
    public int _SpawnCountMax = 3;

    [Header("On Spawn...")]
    public float _ObjectScaleMul = 1.0f;
    public float _UpwardVelocity = 2;
    public float _HorizontalVelocityRand = 1;
    public float _SpawnYOffset = 0.5f;

    private List<GameObject> _ObjectsToSpawn = new List<GameObject>();

    void Start()
    {
        // The integer Random.Range excludes the maximum, so min 1 and max 3 yields 1 or 2, and
        // equal bounds yield that value. A count of zero or less disables this component.
        int spawnCount = Random.Range(_SpawnCountMin, _SpawnCountMax);
        if (spawnCount <= 0)
        {
            this.enabled = false;
            return;
        }

        for (int i = 0; i < spawnCount; i++)
        {
            GameObject newObj = GameObject.Instantiate(K.Utils.ArrayRandomElement(_Prefabs));
            newObj.SetActive(false);
            if (_ObjectScaleMul != 1)
                newObj.transform.localScale = newObj.transform.localScale * _ObjectScaleMul;
            // Parenting keeps the hidden copies with this object until the shatter.
            newObj.transform.SetParent(this.transform);
            _ObjectsToSpawn.Add(newObj);
        }
    }

    public void MsgShattering()
    {
        // Not active? return...
        if (this.isActiveAndEnabled == false || _ObjectsToSpawn.Count <= 0)
            return;

        for (int i = 0; i < _ObjectsToSpawn.Count; i++)
        {
            GameObject spawnO = _ObjectsToSpawn[i];
            spawnO.transform.SetParent(null);
            spawnO.transform.position = this.transform.position;
            if (_SpawnYOffset != 0)
                spawnO.transform.position = spawnO.transform.position + Vector3.up * _SpawnYOffset;

            if (_HorizontalVelocityRand != 0 || _UpwardVelocity != 0)
            {
                Rigidbody rb = spawnO.GetComponent<Rigidbody>();
                if (rb)
                {
                    Vector3 dirV = Vector3.zero;
                    dirV.x = Random.Range(-_HorizontalVelocityRand, _HorizontalVelocityRand);
                    dirV.z = Random.Range(-_HorizontalVelocityRand, _HorizontalVelocityRand);
                    // Horizontal speed is up to plus or minus _HorizontalVelocityRand on X and Z,
                    // and upward speed varies by 20 percent either way, so 2 gives 1.6 to 2.4.
                    dirV.y = _UpwardVelocity * Random.Range(0.8f, 1.2f);

                    rb.AddForce(dirV, ForceMode.VelocityChange);
                }
            }

            spawnO.SetActive(true);
            // Once disabled, later MsgShattering calls return at the isActiveAndEnabled check, so
            // the objects are released only once.
            this.enabled = false;
        }
    }
}
