/*
 * Each frame casts a ray from the main camera toward a point half a unit above the player. If the
 * first hit within 100 units is one of the listed collision objects, the _Cutoff of the listed
 * renderers' materials moves toward 0.8; otherwise it moves toward 0. At 2 units per second, a
 * full fade takes 0.4 seconds.
 */
using UnityEngine;

public class pcWarehouse_HangingLiftTransparency : MonoBehaviour
{
    private pcPlayer _Player;

    public GameObject[] _CollisionObjects;

    public MeshRenderer[] _MeshRenderers;

    private void Start()
    {
        _Player = FindObjectOfType<pcPlayer>();
    }

    void Update()
    {
        ShootRayFromCameraToPlayerAndIfItHitsThisSetAlphaThreshold();
    }

    /// <summary>
    /// One cutoff value shared by every listed renderer, starting at 0.
    /// </summary>
    private float _AlphaThreshold;

    private void ShootRayFromCameraToPlayerAndIfItHitsThisSetAlphaThreshold()
    {
        Vector3 playerDirection = _Player.transform.position + (Vector3.up * .5f) - Camera.main.transform.position;
        var ray = new Ray(Camera.main.transform.position, playerDirection);
        RaycastHit _RaycastHit;
        // When the ray hits nothing, the threshold stays where it is.
        if (Physics.Raycast(ray, out _RaycastHit, 100f))
        {
            for (int i = 0; i < _CollisionObjects.Length; i++)
            {
                if (_RaycastHit.collider.gameObject == _CollisionObjects[i])
                {
                    SetRenderersAlphaThreshold(.8f);
                    return;
                }
            }
            SetRenderersAlphaThreshold(0);
        }
    }

    private void SetRenderersAlphaThreshold(float threshold)
    {
        _AlphaThreshold = Mathf.MoveTowards(_AlphaThreshold, threshold, Time.deltaTime * 2f);
        
        for (int i = 0; i < _MeshRenderers.Length; i++)
        {
            // .material gives each renderer its own material instance, so other renderers sharing
            // the asset are not changed.
            _MeshRenderers[i].material.SetFloat("_Cutoff", _AlphaThreshold);
        }
    }
}
