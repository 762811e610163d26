/*
 * Marker component: rigidbodies carrying it can press a pressure plate.
 */
using UnityEngine;

public class pcRichMansion_PressureWeight : MonoBehaviour
{

}
