/*
 * Lets the player extend a mop and clean pcMoppable objects with it. Holding or toggling Use moves
 * the mop mesh between two transforms; while extended, the tool periodically sphere-tests around
 * the mop head and calls PerformMopping on each dirty moppable hit. Progress and completion come
 * from pcMopSystem, unlock state from persistent data. Extension drives IsBeingUsed, the one-shot
 * and looping sounds, the particles, and a head mesh that turns with its horizontal motion and
 * scales with the radius upgrade.
 */
using PC;
using UnityEngine;

public class pcPlayer_Tool_Mop : pcPlayer_Tool_Base
{
	[Header("Upgradable Stats")]
    public CUpgradableStatFloat _Strength = new CUpgradableStatFloat("Mop_Strength");
    public CUpgradableStatFloat _Radius = new CUpgradableStatFloat("Mop_Radius");

    [Header("MopMesh")]
    public GameObject _MopMesh;  // retracted/extended
    public float _MopMesh_TransitionDuration = 0.5f;
    public bool IsExtended { get; private set; }

    public Transform _MopHeadMesh; //huge rotatable usuage (separate from the hitbox)
    
    public Transform _MopMesh_RetractedTransform;
    public Transform _MopMesh_ExtendedTransform;
	
    /// <summary>
    /// Time of the last extend or retract; the mesh blend is measured from it.
    /// </summary>
    private float _MopMeshTransitionTime;

	[Header("Mopping Action!")]
    public Transform _MopHeadTransform;
    public float _CheckMinMovement = 0.1f;
    public float _CheckInterval = 0.25f;
    private float _NextMopCheckTime;
    public LayerMask _MopLayerMask;
    /// <summary>
    /// Head position at the last pass; a new pass needs movement beyond _CheckMinMovement from
    /// here.
    /// </summary>
    Vector3 _LastMopHeadPos;

    [Header("Juice")]
    public CAudioClipList _ExtendSFX;
    public CAudioClipList _RetractSFX;

    public ParticleSystem _MopVFX;

    public bool _MopSFX_Enabled = true;
    public CAudioClipList _MopSFX;
    public float _MopSFXCooldown = 0.5f;
    private float _LastMopSFXTime;

    public bool _MopOngoingSFX_Enabled = true;
    public CAudioSourceChild _MopOngoingSFX;
    
    [Header("Mop Head Scaling")]
    public bool _ScaleMopHeadMeshWithRadius = true;
    public float _MopHeadMeshMaxScale = 2.0f;
    private Vector3 _MopHeadMesh_BaseScale = Vector3.one;
    [Header("Rotate Mop Hade")]
    public bool _MopHeadRotateOn = true;
    public float _MopHeadRotation_MoveTreshold = 0.05f;
    public float _MopHeadRotation_LerpMul = 1.0f;
    private Quaternion _MopHeadMesh_BaseLocalRot;
    private Vector3 _LastMopHeadMeshPosition;
    private Vector3 _MopHead_DesiredFaceDir;

    public override bool IsUnlocked()
    {
        if (pcDebugSettings_CU.EditorUnlockAllTools) return true;
        return pcPersistentData.Instance._Tools._MopUnlocked;
    }

    public override void UnlockPermanently()
    {
        pcPersistentData.Instance._Tools._MopUnlocked = true;
    }
    
    public override float GetSystemCleanedAmount()
    {
        // Both rely on a pcMopSystem being present in the scene.
        return pcMopSystem.Instance.CleanedAmount;
    }
    
    public override bool GetIsSystemFullyCleaned()
    {
        return pcMopSystem.Instance.IsCleanedFully;
    }

    public override CUpgradableStatFloat[] GetUpgradableStats()
    {
        return new CUpgradableStatFloat[] {_Strength, _Radius};
    }

    /// <summary>
    /// Head scale and rotation are captured before drawing alters them; OnToolDraw and retraction
    /// return to these.
    /// </summary>
    private void Awake()
    {
        _MopMesh.gameObject.SetActive(false);

        _MopHeadMesh_BaseScale = _MopHeadMesh.transform.localScale;
        _MopHeadMesh_BaseLocalRot = _MopHeadMesh.transform.localRotation;

        if (_MopOngoingSFX_Enabled)
        {
		    _MopOngoingSFX.Create(gameObject, "MopOngoingSFX");
        }
    }

    public override void OnToolDraw()
    {
        base.OnToolDraw();
        _MopMesh.gameObject.SetActive(true);
        
        _LastMopHeadMeshPosition = _MopHeadMesh.transform.position;
        _MopHeadMesh.transform.localRotation = _MopHeadMesh_BaseLocalRot;

        if (_ScaleMopHeadMeshWithRadius)
        {
            // Blends by upgrade progress, widening only X and Z: level 2 of 4 with max scale 2
            // makes them 1.5 times base.
            float sT = Mathf.Clamp01(_Radius.GetLevel() / (float)_Radius.GetMaxLevel());
            _MopHeadMesh.transform.localScale = Vector3.Lerp(_MopHeadMesh_BaseScale, 
                new Vector3(_MopHeadMesh_BaseScale.x * _MopHeadMeshMaxScale, 
                    _MopHeadMesh_BaseScale.y,
                    _MopHeadMesh_BaseScale.z * _MopHeadMeshMaxScale), sT);
        }
        else
        {
            _MopHeadMesh.transform.localScale = _MopHeadMesh_BaseScale;
        }
    }

    public override void OnToolHide()
    {
        base.OnToolHide();
        _MopMesh.gameObject.SetActive(false);
        // Resetting extension makes the next draw start retracted.
        IsExtended = false;
        
        if (_MopVFX && _MopVFX.isPlaying)
        {
            _MopVFX.Stop();
        }
    }

    public override void OnToolUpdate()
    {
        base.OnToolUpdate();
        
        // Toggle mode flips extension on each release; otherwise the mop stays extended only while
        // the button is held.
        if (UseShouldBeToggle)
        {
            if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp("Use Tool"))
            {
                IsExtended = !IsExtended;
                _MopMeshTransitionTime = Time.time;

                if (IsExtended)
                {
                    _ExtendSFX.Play();
                }
                else
                {
                    _RetractSFX.Play();
                }
            }
        }
        else
        {
            if (pcEngineObject.DefaultRewiredPlayer.GetButtonDown("Use Tool"))
            {
                IsExtended = true;
                _MopMeshTransitionTime = Time.time;
                _ExtendSFX.Play();
            }

            if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp("Use Tool"))
            {
                IsExtended = false;
                _MopMeshTransitionTime = Time.time;
                _RetractSFX.Play();
            }
        }
        
        // IsBeingUsed mirrors extension, so the tool manager's pause handling stops the mop only
        // while extended.
        IsBeingUsed = IsExtended;

        // update:  animation
        float sAnimPerc = Mathf.Clamp01((Time.time - _MopMeshTransitionTime) / _MopMesh_TransitionDuration);
        if (!IsExtended)
        {
            sAnimPerc = 1 - sAnimPerc;
        }
        _MopMesh.transform.position = Vector3.Lerp(_MopMesh_RetractedTransform.position, _MopMesh_ExtendedTransform.position, sAnimPerc);
        _MopMesh.transform.rotation = Quaternion.Lerp(_MopMesh_RetractedTransform.rotation, _MopMesh_ExtendedTransform.rotation, sAnimPerc);

        // update: cleaning
        if (IsExtended)
        {
            // Passes are throttled to one per _CheckInterval and skipped when the head has barely
            // moved, so holding still cleans nothing.
            if (Time.time > _NextMopCheckTime)
            {
                _NextMopCheckTime = Time.time + _CheckInterval;
                
                if ((_MopHeadTransform.position - _LastMopHeadPos).magnitude > _CheckMinMovement)
                {
                    _LastMopHeadPos = _MopHeadTransform.position;
                    DoMop();
                }
            }
        }
        else
        {
            // On retract the looping sound stops; while extended DoMop starts and stops it.
            if (_MopOngoingSFX_Enabled && _MopOngoingSFX.IsPlaying())
            {
                _MopOngoingSFX.Stop();
            }
        }
        
        if (_MopHeadRotateOn)
        {
            if (IsExtended)
            {
                //computer head goal rotation
                Vector3 sDelta = _MopHeadMesh.transform.position - _LastMopHeadMeshPosition;
                sDelta.y = 0;
                // Direction updates only after horizontal movement past the threshold, so small
                // jitter does not turn the head.
                if (sDelta.sqrMagnitude > _MopHeadRotation_MoveTreshold * _MopHeadRotation_MoveTreshold)
                {
                    _MopHead_DesiredFaceDir = sDelta.normalized;
                    _LastMopHeadMeshPosition = _MopHeadMesh.transform.position;
                }

                //apply rotation
                Quaternion sDesiredRot = Quaternion.LookRotation(-_MopHead_DesiredFaceDir, Vector3.up);
                _MopHeadMesh.transform.rotation = Quaternion.Lerp(_MopHeadMesh.transform.rotation, sDesiredRot, Time.deltaTime * _MopHeadRotation_LerpMul);
            }
            else
            {
                //bring const rotation back
                _MopHeadMesh.transform.localRotation = Quaternion.Lerp(_MopHeadMesh.transform.localRotation, _MopHeadMesh_BaseLocalRot,
                    Time.deltaTime * _MopHeadRotation_LerpMul);
            }
        }
    }

    /// <summary>
    /// Shared buffer for overlap results; at most 256 colliders are examined per pass.
    /// </summary>
    static Collider[] sColliders = new  Collider[256];

    private void DoMop()
    {
        bool sMopped = false;

        // Trigger colliders count too; only layers in _MopLayerMask are tested, using the current
        // radius value.
        int sCount = Physics.OverlapSphereNonAlloc(_MopHeadTransform.position, _Radius.GetValue(), sColliders, _MopLayerMask, QueryTriggerInteraction.Collide);
        for (int sCI = 0; sCI < sCount && sCI < sColliders.Length; sCI++)
        {
            Collider sC = sColliders[sCI];
            // A collider on a rigidbody's child resolves to the rigidbody's object, where
            // pcMoppable is looked up.
            GameObject sGo = sC.attachedRigidbody ? sC.attachedRigidbody.gameObject : sC.gameObject;

            var sMoppable = sGo.GetComponent<pcMoppable>();

            if (sMoppable && sMoppable.IsCleaned == false)
            {
                // A first-level radius of 0.5 with a current radius of 1.0 halves the strength
                // passed on.
                float sPowerScaler = _Radius._Levels[0]._Value / _Radius.GetValue(); // calibration: used to keep same strength even when radius increases! 
                sMoppable.PerformMopping(_MopHeadTransform.position, _Radius.GetValue(), _Strength.GetValue() * sPowerScaler);

                sMopped = true;
            }
        }

        // The one-shot sound and particles share _MopSFXCooldown; the looping sound starts on any
        // pass that mops something and stops on the first pass that hits nothing.
        if (sMopped)
        {
            //SFX
            if (Time.time - _LastMopSFXTime > _MopSFXCooldown)
            {
                _LastMopSFXTime = Time.time;

                if (_MopSFX_Enabled)
                {
                    _MopSFX.Play();
                }

                if (_MopVFX && !_MopVFX.isPlaying)
                {
                    _MopVFX.Play();
                }
            }

            if (_MopOngoingSFX_Enabled && !_MopOngoingSFX.IsPlaying())
            {
                _MopOngoingSFX.Play();
            }
        }
        else
        {
            if (_MopVFX && _MopVFX.isPlaying)
            {
                _MopVFX.Stop();
            }
            
            if (_MopOngoingSFX_Enabled && _MopOngoingSFX.IsPlaying())
            {
                _MopOngoingSFX.Stop();
            }
        }
    }
}
