/*
 * Starts a cutscene when a collider tagged Player enters this trigger, then deactivates itself so
 * it fires once; the cutscene defaults to one found in the parents.
 */
using UnityEngine;
using UnityEngine.AI;

public class pcCutsceneTrigger_PlayerEnterTrigger : MonoBehaviour
{
    [HeaderAttribute("Leave NULL to get in Parent")]
    public pcCutscene _Cutscene;

    // Start is called before the first frame update
    void Start()
    {
        if (_Cutscene == null)
            _Cutscene = GetComponentInParent<pcCutscene>();
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player")) 
        {
            _Cutscene.CutsceneStart();
            gameObject.SetActive(false);
        }
    }
}
