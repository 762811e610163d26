/*
 * Declares a component with no members, so attaching it adds no behaviour.
 */
using PC;
using UnityEngine;

public class CPushHoomanOnCollision : MonoBehaviour
{
}
