/*
 * Scatters a batch of trash when SpawnTrash is called. It places _TrashCount copies of the prefab
 * in a ±0.25 cube around the spawn transform, or around its own position if none is set. Then it
 * deactivates itself, so a container empties only once.
 */
using UnityEngine;

public class pcTrashContainer : MonoBehaviour
{
    public GameObject _TrashPrefab;
    public Transform _TrashSpawnLocation;
    public int _TrashCount = 50;

    public void SpawnTrash()
    {
        Vector3 spawnPos = transform.position;
        if (_TrashSpawnLocation != null)
        {
            spawnPos = _TrashSpawnLocation.position;
        }

        Vector3 randomPos = Vector3.zero;

        for (int i = 0; i < _TrashCount; i++)
        {
            randomPos = new Vector3(Random.Range(-0.25f, 0.25f),
                Random.Range(-0.25f, 0.25f),
                Random.Range(-0.25f, 0.25f));

            Instantiate(_TrashPrefab, spawnPos + randomPos, Quaternion.identity);
            
        }

        gameObject.SetActive(false);
    }

}
