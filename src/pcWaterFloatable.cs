/*
 * Carries one inspector flag saying whether the object floats on water.
 */
using UnityEngine;

public class pcWaterFloatable : MonoBehaviour
{
    public bool _FloatOnWater = true;
}
