/*
 * Hops a cat between marker points under a holder, waiting between hops and lifting each hop along
 * a curve. Update counts the wait, StartJump sets the origin and target, and MoveToNewPoint flies
 * the cat; on landing, NewJumpInterval schedules the next hop. TriggerFreakOut switches to short,
 * high hops. After the hop limit the cat leaps to an away point, and CatReset later resumes
 * hopping from point 1.
 */
using System.Collections;
using UnityEngine;
using PC;

/// <summary>
/// Used to trigger cat hazard events that will be randomly placed in different parts of the level.
/// </summary>
public class pcCatHazard : MonoBehaviour
{
    private Vector2 _JumpFrequencyRange = new Vector2(1f, 5f);

    public bool _JumpIntervalBasedOnDistance = true;

    public bool _SequentialJumpPoints = true;

    public Transform _JumpPointsHolder;

    /// <summary>
    /// GetComponentsInChildren also returns the holder's own Transform first, so index 0 is the
    /// holder and hops only use indices 1 and up.
    /// </summary>
    public Transform[] _JumpPoints;
    private MeshRenderer[] _JumpPointRenderers;

    public float _JumpInterval;
    private float _IntervalClock;

    public Animator _CatAnimator;

    public AnimationCurve _JumpCurve;

    private float _JumpClock;

    private float _JumpTime = 1f;

    private float _FreakOutJumpTime = .5f;
    private float _CurrentJumpTime = 1f;

    private float _JumpHeight = 1f;

    private float _FreakOutJumpHeight = 3f;

    private float _CurrentJumpHeight = 1f;

    private bool _Jumping;

    /// <summary>
    /// Zero means the cat is off the markers after the away leap, so StartJump keeps the existing
    /// origin instead of reading a marker.
    /// </summary>
    public int _CurrentJumpPoint = 1;
    public int _NextJumpPoint = 1;

    private int _FreakOutMaxJumps = 7;

    private Vector3 _OriginPoint;
    private Vector3 _TargetPoint;

    public Transform _Cat;

    private bool _Active = true;

    [Header("Juice")]
    public CAudioClipList _CatScreamSFX;
    public CAudioClipList _CatNormalSFX;
    public CAudioClipList _CatJumpSFX;

    private bool _FreakOut;
    private int _FreakOutJumps;

    public Transform _FreakOutJumpAwayPoint;

    public CAudioClipList _FreakOutMeows;

    public bool IsFreakedOut { get { return _FreakOut; } }

    void Start()
    {
        _JumpPoints = _JumpPointsHolder.GetComponentsInChildren<Transform>();

        _JumpPointRenderers = _JumpPointsHolder.GetComponentsInChildren<MeshRenderer>();

        _FreakOutJumpAwayPoint.GetComponent<MeshRenderer>().enabled = false;

        for (int i = 0; i < _JumpPointRenderers.Length; i++)
        {
            _JumpPointRenderers[i].enabled = false;
        }
        NewJumpInterval();
        StartCatAtJumpPoint1();
    }

    private void NewJumpInterval()
    {
        // Wrapping to 1 skips the holder: with three markers the array has length 4 and the order
        // runs 1, 2, 3, 1.
        _NextJumpPoint++;

        if (_NextJumpPoint >= _JumpPoints.Length)
        {
            _NextJumpPoint = 1;
        }

        _OriginPoint = _JumpPoints[_CurrentJumpPoint].position;
        _TargetPoint = _JumpPoints[_NextJumpPoint].position;

        if (_JumpIntervalBasedOnDistance)
        {
            // Half a second of wait per unit of distance, so points 4 units apart wait 2 seconds.
            _JumpInterval = Vector3.Distance(_OriginPoint, _TargetPoint) * .5f;
        }
        else
        {
            _JumpInterval = Random.Range(_JumpFrequencyRange.x, _JumpFrequencyRange.y);
        }

        if (_FreakOut)
        {
            
            _FreakOutMeows.Play3D(_Cat.transform.position);
            _CatJumpSFX._Pitch = Random.Range(1.05f, 1.2f);
            _CatJumpSFX.Play3D(_Cat.transform.position);
            _JumpInterval = 0.05f;
            _FreakOutJumps += 1;
        }
        _IntervalClock = 0f;
    }

    private void StartCatAtJumpPoint1()
    {
        _Cat.transform.position = _JumpPoints[1].position;

        _OriginPoint = _JumpPoints[1].position;

        _CurrentJumpPoint = 1;
        _NextJumpPoint = 1;
    }

	void Update()
    {
        // The int range excludes 3, so about one hop in three meows.
        if (_IntervalClock > _JumpInterval && !_Jumping)
        {
            if (!_FreakOut && Random.Range(0, 3) == 0)
            {
                _CatNormalSFX.Play3D(_Cat.transform.position);
            }
            StartJump();
        }

        if (_Jumping)
        {
            MoveToNewPoint();
        }
        else
        {
            if (_Active)
            {
                _IntervalClock += Time.deltaTime;
            }
        }
    }

    private void StartJump()
    {
        // After seven counted freak-out landings the hop goes to the away point, and _Active stays
        // false, freezing the wait clock, until CatReset runs seven seconds after this leap
        // starts.
        if(_FreakOutJumps >= _FreakOutMaxJumps)
        {
            _Jumping = true;
            _JumpClock = 0f;

            _OriginPoint = _JumpPoints[_CurrentJumpPoint].position;

            _TargetPoint = _FreakOutJumpAwayPoint.position;

            _CurrentJumpPoint = 0;

            _Active = false;

            StartCoroutine(CatReset());

            return;
        }

        if (_SequentialJumpPoints)
        {
            _Jumping = true;
            _JumpClock = 0;

            if(_CurrentJumpPoint > 0)
            {
                _OriginPoint = _JumpPoints[_CurrentJumpPoint].position;
            }

            _TargetPoint = _JumpPoints[_NextJumpPoint].position;

            _CurrentJumpPoint = _NextJumpPoint;

            LookInDirection(_TargetPoint - _OriginPoint);
        }
        else
        {
            // Rolling the current point starts nothing, but the wait clock is still past the
            // interval, so it rolls again next frame.
            int pointIndex = Random.Range(1, _JumpPoints.Length);

            if (pointIndex != _CurrentJumpPoint)
            {
                _Jumping = true;
                _JumpClock = 0f;
                if (_CurrentJumpPoint > 0)
                {
                    _OriginPoint = _JumpPoints[_CurrentJumpPoint].position;
                }
                _TargetPoint = _JumpPoints[pointIndex].position;
                _CurrentJumpPoint = pointIndex;
                LookInDirection(_TargetPoint - _OriginPoint);
            }
        }
    }

    private void LookInDirection(Vector3 inDirection)
    {
        _CatAnimator.CrossFadeInFixedTime("Jump", 0.1f);

        inDirection.y = 0f;

        _Cat.transform.LookAt(_Cat.transform.position + inDirection);
    }

    private void MoveToNewPoint()
    {
        _JumpClock += Time.deltaTime;
        // t is the hop clock over the hop time; the ground position lerps from origin to target
        // while the curve value scales the lift. At t = 0.5 with a curve value of 1, a normal hop
        // is halfway across and 1 unit up, and a freak-out hop is 3 units up after 0.25 seconds.
        Vector3 origin = Vector3.Lerp(_OriginPoint, _TargetPoint, (_JumpClock / _CurrentJumpTime));
        Vector3 heightVec = Mathf.Lerp(0, _CurrentJumpHeight, _JumpCurve.Evaluate(_JumpClock / _CurrentJumpTime)) * Vector3.up;
        origin += heightVec;

        _Cat.transform.position = origin;

        if((_JumpClock / _CurrentJumpTime) >= 1)
        {
            _Jumping = false;
            _JumpClock = 0f;
            _Cat.transform.position = _TargetPoint;
            NewJumpInterval();

            // Only the away leap's landing passes the limit, since NewJumpInterval has just
            // counted it, so the cat then faces along the away point's forward axis.
            if(_FreakOutJumps > _FreakOutMaxJumps)
            {
                LookInDirection(_FreakOutJumpAwayPoint.forward);
            }
        }
    }

    private IEnumerator CatReset()
    {
        yield return new WaitForSeconds(7f);
        _CurrentJumpTime = _JumpTime;
        _CurrentJumpHeight = _JumpHeight;
        _JumpClock = 0f;
        _CurrentJumpPoint = 0;
        _NextJumpPoint = 1;
        _FreakOut = false;
        _FreakOutJumps = 0;

        _OriginPoint = _Cat.transform.position;
        _TargetPoint = _JumpPoints[_NextJumpPoint].position;

        _Active = true;
    }

    public void TriggerFreakOut()
    {
        _CatJumpSFX._Pitch = Random.Range(1.05f, 1.2f);
        _CatJumpSFX.Play3D(_Cat.transform.position);
        _CatScreamSFX.Play3D(_Cat.position);
        _CurrentJumpHeight = _FreakOutJumpHeight;
        // Because the clock now equals the interval, it exceeds it after the next tick and the
        // first freak-out hop starts at once; a hop already in flight switches to the new time and
        // height.
        _IntervalClock = _JumpInterval;
        _CurrentJumpTime = _FreakOutJumpTime;
        _FreakOut = true;
    }
}
