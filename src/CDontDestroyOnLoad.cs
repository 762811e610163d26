/*
 * Marks its GameObject in Awake so it survives scene loads.
 */
using UnityEngine;

public class CDontDestroyOnLoad : MonoBehaviour
{
    private void Awake()
    {
        GameObject.DontDestroyOnLoad(gameObject);
    }
}
