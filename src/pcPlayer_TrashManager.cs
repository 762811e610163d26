/*
 * Empty component that declares no fields or methods.
 */
using UnityEngine;

public class pcPlayer_TrashManager : MonoBehaviour
{

    
    
}
