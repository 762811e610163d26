/*
 * Editor tool, run from the context menu, that fills a sample mesh's volume with cube prefabs
 * under _Root and then turns the outer shell into sprayable surfaces. Generate enables _SampleMesh
 * so its colliders can be raycast, tests each point of a regular grid for being enclosed, places a
 * cube at every enclosed point, then disables the mesh again. Apply Sprayables runs afterwards:
 * raycasts between generated cubes keep only outer ones, which get a pcSprayable, and the rest are
 * destroyed. Generate calls Clear first, so repeated runs do not stack cubes.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcStatue_Generator : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    [ContextMenu("Generate")]
    private void Generate()
    {
        if (_Root == null)
        {
            return;
        }

        ClearGenerated();

        _SampleMesh.SetActive(true);

        // Grid spacing equals the scaled cube size, so neighbouring cubes touch.
        float cubeSize = _CubeSize * _ScaleCube;

        // All three axes are bounded by _AreaSize.x: x and z run from -half to +half around this
        // transform, and y runs from 0 upward. For example, _AreaSize.x 2 with spacing 0.5 gives
        // five values per axis, up to 125 tested points.
        for (float x = -_AreaSize.x / 2; x <= _AreaSize.x / 2; x += cubeSize)
        {
            for (float z = -_AreaSize.x / 2; z <= _AreaSize.x / 2; z += cubeSize)
            {
                for (float y = 0; y <= _AreaSize.x; y += cubeSize)
                {
                    Vector3 cubePos = transform.position + new Vector3(x, y, z);

                    if (IsPositionInsideStatue(cubePos))
                    {
                        GameObject tcube = Instantiate(_CubePrefab, _Root);
                        tcube.transform.SetPositionAndRotation(cubePos, Quaternion.identity);
                        // Scales from the prefab's own scale, so _ScaleCube 2 doubles the cube as
                        // well as the spacing.
                        tcube.transform.localScale = tcube.transform.localScale * _ScaleCube;
                    }
                }
            }
        }

        _SampleMesh.SetActive(false);

        MarkDirty();
    }

    [ContextMenu("Apply Sprayables")]
    private void ApplySprayables()
    {
        List<GameObject> objectsToDelete = new List<GameObject>();
        // Inner cubes are only collected here and destroyed after the loop, so every neighbour
        // test still sees all cubes. Existing pcSprayable components are left alone, so a second
        // run adds no duplicates.
        for (int i = _Root.childCount - 1; i >= 0; i--)
        {
            GameObject childGO = _Root.GetChild(i).gameObject;
            if (IsCubeOuter(childGO))
            {
                if (childGO.GetComponent<pcSprayable>() == null)
                {
                    pcSprayable s = childGO.AddComponent<pcSprayable>();
                    s._BlobsNeededToClean = _SprayableAmount;
                    childGO.gameObject.name = childGO.gameObject.name + " (Sprayable)";
                }
            }
            else
            {
                objectsToDelete.Add(childGO);
            }
        }

        for (int i = 0; i < objectsToDelete.Count; ++i)
        {
            GameObject cur = objectsToDelete[i];

            cur.gameObject.SetActive(false);
            // Destroy the game object
            // NOTE need to unparent it first otherwise it does stupid things on runtime
            cur.transform.parent = null;

            if (Application.isPlaying)
            {
                Destroy(cur);
            }
            else
            {
                DestroyImmediate(cur);
            }
        }

        MarkDirty();
    }

    private bool IsPositionInsideStatue(Vector3 inPos)
    {
        LayerMask layer = _SampleLayerMask;

        // Each ray starts 100 units out and ends exactly at the point, so it hits only if the mesh
        // surface lies between the point and that side. Surfaces farther than 100 units away are
        // missed.
        float distance = 100;
        if (Physics.Raycast(new Ray(inPos + Vector3.up * distance, Vector3.down), distance, layer))
        {
            // Clearing _DoUpwardCheck skips the test from below, so a point above an open-bottomed
            // mesh still counts as inside.
            if (!_DoUpwardCheck || Physics.Raycast(new Ray(inPos + Vector3.down * distance, Vector3.up), distance, layer))
            {
                if (Physics.Raycast(new Ray(inPos + Vector3.right * distance, Vector3.left), distance, layer) &&
                    Physics.Raycast(new Ray(inPos + Vector3.left * distance, Vector3.right), distance, layer) &&
                    Physics.Raycast(new Ray(inPos + Vector3.forward * distance, Vector3.back), distance, layer) &&
                    Physics.Raycast(new Ray(inPos + Vector3.back * distance, Vector3.forward), distance, layer))
                {
                    return true;
                }
            }
        }


        return false;
    }

    /// <summary>
    /// A cube is inner only if rays in all six directions hit a neighbour within the grid spacing.
    /// </summary>
    private bool IsCubeOuter(GameObject inCube)
    {
        Vector3 pos = inCube.transform.position;
        // Uses the grid spacing, _CubeSize scaled by _ScaleCube, so adjacent neighbours are
        // reached.
        float checkDist = _CubeSize * _ScaleCube;
        LayerMask layer = _OuterCheckLayerMask;

        bool isInside = true;
        // A ray starting inside the cube's own collider does not report that collider, so only
        // neighbouring cubes within one spacing count as hits.
        isInside &= Physics.Raycast(new Ray(pos, Vector3.down), checkDist, layer);
        isInside &= Physics.Raycast(new Ray(pos, Vector3.up), checkDist, layer);
        isInside &= Physics.Raycast(new Ray(pos, Vector3.left), checkDist, layer);
        isInside &= Physics.Raycast(new Ray(pos, Vector3.right), checkDist, layer);
        isInside &= Physics.Raycast(new Ray(pos, Vector3.forward), checkDist, layer);
        isInside &= Physics.Raycast(new Ray(pos, Vector3.back), checkDist, layer);
        if (isInside)
        {
            return false;
        }

        return true;
    }

    [ContextMenu("Clear")]
    private void ClearGenerated()
    {
        if (_Root == null)
        {
            return;
        }

        // Walking backwards keeps lower indices valid while each child is unparented. Destroy is
        // not allowed in edit mode, hence DestroyImmediate outside play.
        for (int i = _Root.childCount - 1; i >= 0; i--)
        {
            Transform child = _Root.GetChild(i);
            child.gameObject.SetActive(false);
            // Destroy the game object
            // NOTE need to unparent it first otherwise it does stupid things on runtime
            child.parent = null;

            if (Application.isPlaying)
            {
                Destroy(child.gameObject);
            }
            else
            {
                DestroyImmediate(child.gameObject);
            }
        }

        MarkDirty();
    }

    private void MarkDirty()
    {
    }



    // Public
    public UnityEngine.Transform _Root;
    public Vector3 _AreaSize = Vector3.one;

    [Header("Generation")] public GameObject _SampleMesh;
    public LayerMask _SampleLayerMask;
    public bool _DoUpwardCheck = true;
    public GameObject _CubePrefab;

    public float _CubeSize = 0.5f;
    public float _ScaleCube = 1;
    public LayerMask _OuterCheckLayerMask;

    [Header("Sprayable")]
    public int _SprayableAmount = 20;
}
