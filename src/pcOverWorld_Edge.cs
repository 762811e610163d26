/*
 * Represents a directed link between two overworld level markers. On start it unlocks the
 * destination if the source is beaten and shows either the unlocked or the locked visual, tinting
 * meshes and sprites in the locked case. In the editor it draws a blue arrow from _From to _To and
 * can snap itself to the midpoint between them.
 */
using UnityEngine;

public class pcOverWorld_Edge : MonoBehaviour
{
    public pcOverWorld_LevelMarker _From;
    public pcOverWorld_LevelMarker _To;

    [Header("Visual")]
    public GameObject _UnlockedGameObject;
    public GameObject _LockedGameObject;

    [Header("Change mesh material if locked")]
    public bool _UpdateMeshMaterial = true;
    public GameObject _MeshToUpdate;
    public Material _LockedMeshMaterial;

    [Header("Change Sprite Colors if locked")]
    public bool _UpdateSpriteColors = true;
    public GameObject _SpriteContainerToUpdate;
    public Color _LockedSpriteColor = Color.red;

    void Start()
    {
        // NOTE: This fixes levels missing unlock status on completion.
        if (_From._IsBeaten)
        {
            _To._IsUnlocked = true;
        }

        // The edge visuals depend only on whether _From is beaten, not on _To's unlock flag.
        bool IsUnlocked = _From._IsBeaten;

        if (_UnlockedGameObject)
        {
            _UnlockedGameObject.gameObject.SetActive(IsUnlocked);
        }

        if (_LockedGameObject)
        {
            _LockedGameObject.gameObject.SetActive(!IsUnlocked);
        }

        if (!IsUnlocked)
        {
            if (_UpdateMeshMaterial)
            {
                if (_MeshToUpdate)
                {
                    Renderer[] Renderers = _MeshToUpdate.GetComponentsInChildren<Renderer>();
                    foreach (Renderer Renderer in Renderers)
                    {
                        // Assigning Renderer.material gives each renderer its own material
                        // instance instead of changing the shared asset.
                        Renderer.material = _LockedMeshMaterial;
                    }
                }
            }

            if (_UpdateSpriteColors)
            {
                if (_SpriteContainerToUpdate)
                {
                    SpriteRenderer[] SpriteRenderers = _SpriteContainerToUpdate.GetComponentsInChildren<SpriteRenderer>();
                    foreach (SpriteRenderer Renderer in SpriteRenderers)
                    {
                        Renderer.color = _LockedSpriteColor;
                    }
                }
            }
        }
    }
    

    void OnDrawGizmos()
    {
        if (_From == null || _To == null)
        {
            return;
        }

        Gizmos.color = Color.blue;
        
        Vector3 A = _From.transform.position + Vector3.up;
        Vector3 B = _To.transform.position + Vector3.up;

        Vector3 Difference = (B - A).normalized;

        float ArrowAngle = 45;
        float ArrowOffset = 1f;

        // Both ends are pulled in by ArrowOffset along the line so the arrow doesn't overlap the
        // markers; markers 5 units apart give a 3-unit line.
        A += Difference * ArrowOffset;
        B -= Difference * ArrowOffset;

        Gizmos.DrawLine(A, B);

        // Rotating the forward unit vector by 180±45 degrees about Y in the line's frame gives two
        // unit-length strokes pointing back from B, 45 degrees to either side.
        Vector3 Arrow1 = Quaternion.LookRotation(Difference) * Quaternion.Euler(0, 180 + ArrowAngle, 0) * new Vector3(0, 0, 1);
        Vector3 Arrow2 = Quaternion.LookRotation(Difference) * Quaternion.Euler(0, 180 - ArrowAngle, 0) * new Vector3(0, 0, 1);

        Gizmos.DrawLine(B, B + Arrow1);
        Gizmos.DrawLine(B, B + Arrow2);
    }

    [ContextMenu("Align with Levels")]
    public void AlignWithLevels()
    {
        if (_From == null || _To == null)
        {
            return;
        }

        Vector3 A = _From.transform.position;
        Vector3 B = _To.transform.position;

        Vector3 Difference = (B - A).normalized;

        transform.position = (A + B) / 2;
        // Local Y is forced to zero after placing at the midpoint, so the edge sits flat on its
        // parent's plane.
        transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);

        transform.rotation = Quaternion.LookRotation(Difference, Vector3.up);
    }
}
