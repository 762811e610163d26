/*
 * Pulses the emission colour of the assigned material between half and full _ToxicEmission.
 */
using UnityEngine;

public class pcFinale_ToxicMaterialEffect : MonoBehaviour
{
    public Material _ToxicMaterial;
    Color _LowColor;

    //  color from the mall inspector
    public Color _ToxicEmission = new Color( 0.1f, 0.8f, 0.1f, 1f );

    float _Clock;

    void Start()
    {
        _LowColor = _ToxicEmission * 0.5f;
    }

    void Update()
    {
        // PingPong runs from 0 to 1 and back, which gives a two-second cycle.
        _Clock = Mathf.PingPong( Time.time, 1f );
        _ToxicMaterial.SetColor( "_EmissionColor", Color.Lerp( _LowColor, _ToxicEmission, _Clock ) );
    }
}
