using UnityEngine;
using TMPro;
using Rewired;

/// <summary>
/// Starts a cutscene when the player, or any rigidbody when _PlayerNotRequired, enters and the
/// required object and/or component type is present.
/// </summary>
public class pcCutsceneTrigger_PlayerAndRequiredItem : pcLevelMonoBehavior
{
    // Fields
    [HeaderAttribute("Cutscene To Trigger")]
    public pcCutscene _Cutscene;
    [HeaderAttribute("Cutscene if missing object")]
    public pcCutscene _FallbackCutscene;

    // Trigger Checks
    [HeaderAttribute("Object To Check For")]
    public GameObject _RequiredGameObject;
    [HeaderAttribute("AND / OR Class to Check For")]
    public string _RequiredClassName;
    /// <summary>
    /// Resolved from the name in Awake; System.Type.GetType returns null when the name does not
    /// resolve.
    /// </summary>
    System.Type _RequiredType;

    public bool _DisableTriggerAutomatically = true;

    public bool _PlayerNotRequired = false;
    public bool _ItemMustBeDropped = false;
    /// <summary>
    /// When above zero, this value is counted down in place and the trigger fires at zero or below;
    /// it is not reset.
    /// </summary>
    public float _AmountOfTimeBeforeTriggering = 0.0f;

    // Trigger Checks Flags
    bool _PlayerInTrigger = false;
    /// <summary>
    /// Public so the checks can be seen or seeded in the Inspector.
    /// </summary>
    public bool _ObjectInTrigger = false;
    public bool _ClassInTrigger = false;

    bool _CheckForTrigger = false;

    // Objet
    public float _ObjectDetectRadius = 4.0f;
    public bool _DisableObjectOnTrigger = false;

    // Reference to Trigger
    GameObject _ReferenceToRequiredObject;
    Rigidbody _ReferenceToRequiredRigidbody;


    // Object Detection
    [HeaderAttribute("Object Detection")]
    public Transform _myObjectDetectPoint;

    /// <summary>
    /// Stops the fallback cutscene from starting again within 3 seconds.
    /// </summary>
    float _CutsceneCooldownTime = 3.0f;
    float _CutsceneCooldownClock = 0.0f;


    // Init
    private void Awake()
    {
        // Unity serializes an empty Inspector string as "" rather than null, so this lookup
        // normally runs.
        if (_RequiredClassName != null)
            _RequiredType = System.Type.GetType(_RequiredClassName);

        // With no cutscene assigned, the nearest pcCutscene on a parent is used.
        if (_Cutscene == null)
            _Cutscene = GetComponentInParent<pcCutscene>();
    }

    // Check for trigger
    public void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody)
        {
            if (_PlayerNotRequired)
            {
                // Warning: Any interactions will trigger this
                CheckZone(other.attachedRigidbody.gameObject, true);
            }
            else
            {
                // Need to specifically be the player!
                if (other.attachedRigidbody.gameObject.tag == "Player")
                    CheckZone(null, true);
            }
        }
    }

    // CHeck for exit
    public void OnTriggerExit(Collider other)
    {
        if (other.attachedRigidbody)
        {
            // Exits are only tracked per object; in player mode the flags set by the overlap are
            // never cleared here.
            if (_PlayerNotRequired)
            {
                CheckZone(other.attachedRigidbody.gameObject, false);
            }
        }
    }

    // Level update excute
    public override void OnLevelUpdate()
    {
        // Let Level Script have first dibbbs
        base.OnLevelUpdate();

        // The cooldown only runs while level logic updates; it starts at 0, so the first fallback
        // is blocked until a frame has passed.
        if (ShouldLevelLogicUpdate())
            _CutsceneCooldownClock -= Time.deltaTime;

        // If we have a delay...
        if (_AmountOfTimeBeforeTriggering > 0.0f)
        {
            // If we have our items...
            if ((_RequiredGameObject != null && _RequiredClassName != null && _RequiredClassName != "") ? (_ClassInTrigger && _ObjectInTrigger) : (_ClassInTrigger || _ObjectInTrigger))
            {
                // Ensure reference still exists in case buzkill happens...
                if (_ReferenceToRequiredRigidbody != null)
                {
                    // If we need it to haave fallen...
                    if (_ItemMustBeDropped)
                    {
                        // and it has fallen...
                        if (!_ReferenceToRequiredRigidbody.isKinematic)
                        {
                            // The countdown only runs after the item leaves kinematic mode.
                            _AmountOfTimeBeforeTriggering -= Time.deltaTime;
                        }
                    }
                    else
                    {
                        // it doesn't need to have fallen
                        _AmountOfTimeBeforeTriggering -= Time.deltaTime;
                    }
                }


                // Timer finished?
                if (_AmountOfTimeBeforeTriggering <= 0.0f)
                {
                    // DO IT
                    TriggerCutscene();
                }
            }
        }
    }

    // Check if we ahve fufilled requirements
    // Trigger is optional
    void CheckZone(GameObject _TriggerObject, bool _Entering)
    {
        // In case we haven't checked for our items...
        CheckForRequirements(_TriggerObject, _Entering);

        // stop dead if we have a delay
        if (_AmountOfTimeBeforeTriggering > 0.0f)
            return;

        // If we're missing items...
        if (_RequiredClassName != null && _RequiredClassName != "" && _RequiredGameObject != null)
        {
            // When both an object and a class are set, both must be present.
            if (_ClassInTrigger && _ObjectInTrigger)
            {
                TriggerCutscene();
                return;
            }
        }
        else if (_RequiredGameObject != null)
        {
            if (_ObjectInTrigger)
            {
                TriggerCutscene();
                return;
            }
        }
        else if (_RequiredClassName != null && _RequiredClassName != "")
        {
            if (_ClassInTrigger)
            {
                TriggerCutscene();
                return;
            }
        }

        // Check for fallback
        if (_FallbackCutscene && _CutsceneCooldownClock < 0.0f)
        {
            // This allows us to rely on this logic every frame from level
            _CutsceneCooldownClock = _CutsceneCooldownTime;
            TriggerFallbackCutscene();
        }
    }


    void CheckForRequirements(GameObject _TriggerObject, bool _Entering)
    {
        Vector3 _RayStartPos;
        if (_myObjectDetectPoint)
            _RayStartPos = _myObjectDetectPoint.position;
        else
            _RayStartPos = transform.position;

        if (_PlayerNotRequired)
        {
            // Check to see if interaction is us!
            // using equal instead of contains to make sure it's the proper object
            if (_TriggerObject == _RequiredGameObject)
            {
                if (_Entering)
                {
                    _ObjectInTrigger = true;
                    _ReferenceToRequiredObject = _TriggerObject;
                    _ReferenceToRequiredRigidbody = _TriggerObject.GetComponent<Rigidbody>();
                }
                else
                {
                    _ObjectInTrigger = false;
                    _ReferenceToRequiredObject = null;
                    _ReferenceToRequiredRigidbody = null;
                }
            }

            // Check for class
            if (_RequiredClassName != null && _RequiredClassName != "" && CheckForRequiredClass(_TriggerObject))
            {
                if (_Entering)
                {
                    _ClassInTrigger = true;
                    _ReferenceToRequiredObject = _TriggerObject;
                    _ReferenceToRequiredRigidbody = _TriggerObject.GetComponent<Rigidbody>();
                }
                else
                {
                    _ClassInTrigger = false;
                    _ReferenceToRequiredObject = null;
                    _ReferenceToRequiredRigidbody = null;
                }
            }
        }
        else
        {
            // check for require objects manually
            Collider[] _objsNearby = Physics.OverlapSphere(_RayStartPos, _ObjectDetectRadius);
            foreach (Collider c in _objsNearby)
            {
                if (c.attachedRigidbody)
                {
                    // Check for required object
                    if (c.attachedRigidbody.gameObject == _RequiredGameObject)
                    {
                        // Flags are only set here, never cleared, so a found item stays counted
                        // after it leaves the sphere.
                        _ObjectInTrigger = true;
                        // The rigidbody reference is kept so a delayed trigger can count down in
                        // player mode.
                        _ReferenceToRequiredObject = c.attachedRigidbody.gameObject;
                        _ReferenceToRequiredRigidbody = c.attachedRigidbody;
                    }

                    // Check for class 
                    if (_RequiredClassName != null && _RequiredClassName != "" && CheckForRequiredClass(c.attachedRigidbody.gameObject))
                    {
                        _ClassInTrigger = true;
                        _ReferenceToRequiredObject = c.attachedRigidbody.gameObject;
                        _ReferenceToRequiredRigidbody = c.attachedRigidbody;
                    }
                }
            }
        }
    }

    // Cutscene
    void TriggerFallbackCutscene()
    {
        _FallbackCutscene.CutsceneStart();
    }

    // Cutscene
    void TriggerCutscene()
    {
        // Remove Item?
        if (_DisableObjectOnTrigger && _ReferenceToRequiredObject != null)
            _ReferenceToRequiredObject.SetActive(false);

        _Cutscene.CutsceneStart();
        


        // Turning off this GameObject also stops any further trigger callbacks, making the trigger
        // one-shot.
        if (_DisableTriggerAutomatically)
            gameObject.SetActive(false);
    }

    bool CheckForRequiredClass(GameObject _Object)
    {
        Component _Candidate;
        // _RequiredType must resolve to a component type for this lookup to succeed.
        if (_Object.TryGetComponent(_RequiredType, out _Candidate))
        {
            if (_Candidate != null)
            {
                return true;
            }
            else
                return false;
        }
        else
        {
            return false;
        }
    }

    public void DisableTheObject()
    {
        if (_ReferenceToRequiredObject != null)
            _ReferenceToRequiredObject.SetActive(false);
    }
}
