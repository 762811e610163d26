/*
 * MonoBehaviour holding a single private debounce flag that starts true.
 */
using UnityEngine;

public class CPS4SaveOnDisable : MonoBehaviour
{
    bool debounce = true;
  
}
