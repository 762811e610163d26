/*
 * On MsgDamagableDied, deactivates each listed GameObject and skips empty or destroyed entries.
 */
using UnityEngine;

public class pcOnDamageKilled_DisableGOs : MonoBehaviour
{
    public GameObject[] _GameObjects;

    public void MsgDamagableDied(GameObject inAttacker)
    {
        for (int i = 0; i < _GameObjects.Length; i++)
            if (_GameObjects[i])
                _GameObjects[i].gameObject.SetActive(false);
    }
}
