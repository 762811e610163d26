/*
 * Empty component set to run early, at execution order -10.
 */
using UnityEngine;
using K;

[DefaultExecutionOrder(-10)]
public class pcTrailerRecordingManager : MonoBehaviour
{
}
