/*
 * Draws a two-point world-space line between _StartPoint and _EndPoint, updated every frame in
 * play mode and, through ExecuteInEditMode, in the editor too. Start sets up the LineRenderer;
 * OnValidate fills in the renderer and defaults the start point to this object's transform.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(LineRenderer))]
public class CLineRendererHelper : MonoBehaviour
{
    public Transform _StartPoint;
    public Transform _EndPoint;

    private LineRenderer _MyLineRenderer;

    private void Start()
    {
        if (_MyLineRenderer == null)
        {
            _MyLineRenderer = GetComponent<LineRenderer>();
        }

        if (_MyLineRenderer)
        {
            _MyLineRenderer.positionCount = 2;
            _MyLineRenderer.useWorldSpace = true;
        }
    }

    private void Update()
    {
        // Without both endpoints, the line keeps its last positions.
        if (_MyLineRenderer && _StartPoint && _EndPoint)
        {            
            _MyLineRenderer.SetPosition(0, _StartPoint.position);
            _MyLineRenderer.SetPosition(1, _EndPoint.position);
        }
    }

    private void OnValidate()
    {
        if(!_MyLineRenderer)
        {
            _MyLineRenderer = GetComponent<LineRenderer>();
        }

        if(!_StartPoint)
        {
            _StartPoint = this.transform;
        }
    }
}
