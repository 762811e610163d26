/*
 * Each frame finds interactable objects within a sphere around the interact center, highlights the
 * nearest, and on button input triggers a normal or long interaction on it and plays the matching
 * animation trigger. A tap fires a normal interaction when the button is released; holding past
 * the hold duration fires a long interaction once and suppresses the release tap. A world-space
 * marker is shown over the highlighted object and positioned in LateUpdate after interactions have
 * run.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcPlayer_Interactor : MonoBehaviour
{
    public string _InteractButton = "Action";
    public float _InteractRadius = 0.5f;
    public Transform _InteractCenter;

    [Header("When holding Button Down, do Long Interact")]
    public bool _LongInteractEnabled = true;
    public float _LongInteractHoldDuration = 1.0f;
    private float _InteractButtonPressedDownTime = -1;

    pcPlayer _myPlayer;

    bool _IsDoingLongInteract = false;

    [Header("Interact Highlight")]
    public bool _ShowInteractHighlight = true;
    public GameObject _InteractHighlight_Object;
    public Vector3 _InteractHighlight_Offset = Vector3.zero;

    public pcInteractable HighlightedInteractable { get; private set; }
    /// <summary>
    /// Shared by all instances; overlaps beyond 256 colliders are not seen.
    /// </summary>
    static Collider[] sColliders = new Collider[256];

    Animator _myAnimator;
    /// <summary>
    /// Static, so one call pauses input handling for every interactor.
    /// </summary>
    static float sIgnoreNextButtonUpEventTime = -1;
    void Start()
    {
        _myAnimator = GetComponentInChildren<Animator>();
        if (_InteractCenter == null)
            _InteractCenter = transform;
        _myPlayer = GetComponent<pcPlayer>();

        if( _InteractHighlight_Object )
        {
            // Detached so the marker can be placed in world space without following the player.
            _InteractHighlight_Object.transform.SetParent( null );
            _InteractHighlight_Object.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Makes Update return early for the next 0.5 seconds, including highlight updates, so a button
    /// release right after this call does not interact.
    /// </summary>
    public static void IgnoreNextButtonUpEvent()
    {
        sIgnoreNextButtonUpEventTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (!pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate())
            return;

        if( sIgnoreNextButtonUpEventTime > 0 )
        {
            if (Time.time - sIgnoreNextButtonUpEventTime < 0.5f)
                return;
            else
                sIgnoreNextButtonUpEventTime = -1;
        }

        // Set at most once per frame; a release and a long hold never both fire because the long
        // flag blocks the release tap.
        int interactEventType = 0; //Nothing, 1 = normal interact, 2 = Long interact;

        if( _myPlayer.RewiredPlayer.GetButtonDown( _InteractButton ))
        {
            _InteractButtonPressedDownTime = Time.time;
            _IsDoingLongInteract = false;
            _InteractButtonPressedDownTime = Time.time;
        }
        else if( _myPlayer.RewiredPlayer.GetButtonUp( _InteractButton ))
        {
            if (!_IsDoingLongInteract)
                interactEventType = 1;

            _IsDoingLongInteract = false;
            _InteractButtonPressedDownTime = -1;
        }

        // Example with hold duration 1: pressed at 5.0, by 6.02 a long interaction fires once;
        // releasing then fires nothing. Releasing at 5.6 fires a normal interaction instead.
        if( _LongInteractEnabled && _InteractButtonPressedDownTime > 0 )
        {
            if( Time.time - _InteractButtonPressedDownTime > _LongInteractHoldDuration )
            {
                if (!_IsDoingLongInteract)
                {
                    _IsDoingLongInteract = true;
                    interactEventType = 2;
                }
            }
        }

        List<pcInteractable> interactables = new List<pcInteractable>();

        HashSet<GameObject> interactGOs = new HashSet<GameObject>();
        int nearbyColliders = Physics.OverlapSphereNonAlloc(_InteractCenter.position, _InteractRadius, sColliders);
        for (int i = 0; i < nearbyColliders && i < sColliders.Length; i++)
        {
            // Colliders on a rigidbody are grouped under the rigidbody's object, so a
            // multi-collider object counts once and its pcInteractable must sit on that root.
            GameObject gIter = sColliders[i].attachedRigidbody ? sColliders[i].attachedRigidbody.gameObject : sColliders[i].gameObject;

            if (interactGOs.Contains(gIter))
                continue;

            interactGOs.Add(gIter);

            pcInteractable iIter = gIter.GetComponent<pcInteractable>();
            if (iIter && iIter.isActiveAndEnabled && iIter._CanBeInteracted)
                interactables.Add(iIter);
        }


        // Distance is measured from the player's transform, not from the interact center used for
        // the overlap.
        pcInteractable closest = null;
        float closestDistSqrd = -1;
        for (int i = 0; i < interactables.Count; i++)
        {
            float distSqrd = (transform.position - interactables[i].transform.position).sqrMagnitude;
            if (closest == null || distSqrd < closestDistSqrd)
            {
                closest = interactables[i];
                closestDistSqrd = distSqrd;
            }
        }

        // Highlight enter and exit are sent only on change, so each object gets matched pairs.
        if( closest != HighlightedInteractable )
        {
            if (HighlightedInteractable)
                HighlightedInteractable.ExitPlayerHighlight();

            HighlightedInteractable = closest;

            if (HighlightedInteractable)
                HighlightedInteractable.EnterPlayerHighlight();
        }

        if (interactEventType > 0 && HighlightedInteractable)
        {
            // Kept because the highlighted reference may be cleared below, while its animation
            // type is still needed.
            pcInteractable interacted = HighlightedInteractable;

            if (interactEventType == 1)
                HighlightedInteractable.TriggerInteraction(gameObject);
            else
                HighlightedInteractable.TriggerLongInteraction(gameObject);

            //Check if null after interact, incase the interact event killed the object, i.e. pcPickup
            if (!HighlightedInteractable.isActiveAndEnabled)
                HighlightedInteractable = null;

            // Animation types other than Press and Pickup play no trigger.
            switch (interacted._PlayerInteractAnim)
            {
                case pcInteractable.EPlayerInteractAnim.Press:
                _myAnimator.SetTrigger("Interact_Press");
                    break;
                case pcInteractable.EPlayerInteractAnim.Pickup:
                    {
                        _myAnimator.SetTrigger("Interact_Pickup");
                        break;
                    }
            }
        }

        // Visibility is set here, but the position is set in LateUpdate.
        if (_ShowInteractHighlight && _InteractHighlight_Object)
        {
            if (HighlightedInteractable)
                _InteractHighlight_Object.SetActive(true);
            else
                _InteractHighlight_Object.SetActive(false);
        }
    }

    private void LateUpdate()
    {
        if( _ShowInteractHighlight && _InteractHighlight_Object && HighlightedInteractable)
        {
            Vector3 pos = HighlightedInteractable.transform.position;

            // Uses the center of the object's first collider when present, else its pivot, before
            // adding the offset.
            Collider col = HighlightedInteractable.GetComponentInChildren<Collider>();
            if( col )
            {
                pos = col.bounds.center;
            }

            _InteractHighlight_Object.transform.position = pos + _InteractHighlight_Offset;
        }
    }
}
