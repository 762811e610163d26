/*
 * A sucked object that shakes on a timer, shows a face after enough sucking, and is solved when
 * sucked to within 1.5 units of the player. ApplySuck builds up _SuckedAmount; past the threshold
 * TriggerAwake screams and grows the eye and then the mouth. After the reveal every later suck
 * frame checks the distance, and on success the mesh and collider are turned off, a scream and
 * particles play, the candle lights, a bonus is given and the puzzle controller is told. Update
 * starts a shake every _ShakeFrequency seconds until solved.
 */
using System.Collections;
using UnityEngine;

public class pcRichMansion_HauntedObject : pcVacuum_Suckable
{
    public Transform _MeshTransform;
    public AnimationCurve _ShakeCurve;
    public float _ShakeAmount = 0.2f;
    /// <summary>
    /// Seconds between the starts of shakes, not a rate; each shake lasts one second.
    /// </summary>
    float _ShakeFrequency = 7.0f;

    float _ShakeClock;

    float _SuckedThreshold = 1.0f;

    public bool _Solved = false;
    bool _FaceRevealed = false;

    public AnimationCurve _ScaleCurve;
    public Transform _RightEye;
    public Transform _Mouth;
    Rigidbody _Rigidbody;
    float _SuckedAmount;
    Transform _Player;
    public Collider _myCollider;

    public pcRichMansion_PuzzleCandle _PuzzleCandle;

    public ParticleSystem _DeathParticle;

    public PC.CAudioClipList _ScreamSFX;

    public PC.CAudioClipList _FaceRevealSFX;

    void Start()
    {
        _Player = FindObjectOfType<pcPlayer>().transform;
        // The eye and mouth start hidden at zero scale and are grown by ScaleUpTransform during
        // the reveal.
        _RightEye.localScale = Vector3.zero;
        _Mouth.localScale = Vector3.zero;
        _Rigidbody = GetComponent<Rigidbody>();
    }

    public override void ApplySuck()
    {
        base.ApplySuck();

        // At 2.5 per second of sucking, the threshold of 1.0 is passed after 0.4 s.
        _SuckedAmount += Time.deltaTime * 2.5f;

        if (!_FaceRevealed && _SuckedAmount > _SuckedThreshold)
        {
            TriggerAwake();
        }

        // The distance check runs only during sucking, so the object must be pulled close to the
        // player while the vacuum is on.
        if (!_Solved && _FaceRevealed)
        {
            CheckIfCloseToPlayer();
        }

    }

    void TriggerAwake()
    {
        _FaceRevealed = true;
        _ScreamSFX.Play();
        StartCoroutine(RevealFace());
    }

    void CheckIfCloseToPlayer()
    {
        if (Vector3.Distance(transform.position, _Player.position) < 1.5f)
        {
            _Solved = true;
            _myCollider.enabled = false;
            _MeshTransform.gameObject.SetActive(false);
            _ScreamSFX.Play3D(transform.position);
            _PuzzleCandle.LightCandle();
            pcLevelBonusSystem.Instance.IncurBonus();
            _DeathParticle.Play();

            var puzzleController = FindObjectOfType<pcRichMansion_PuzzleController>();
            puzzleController.OnHauntedObjectPuzzleSolved();
        }
    }


    void Update()
    {
        _ShakeClock -= Time.deltaTime;
        // _ShakeClock starts at 0, so the first shake begins on the first frame.
        if (_ShakeClock <= 0.0f && !_Solved)
        {
            _ShakeClock = _ShakeFrequency;
            StartCoroutine(Shake());
        }
    }

    IEnumerator Shake()
    {
        float clock = 0.0f;

        while (clock < 1.0f)
        {
            clock += Time.deltaTime;

            var localPos = Vector3.zero;
            // LerpUnclamped lets curve values outside 0 to 1 push past _ShakeAmount or to the
            // other side.
            localPos.x = Mathf.LerpUnclamped(0.0f, _ShakeAmount, _ShakeCurve.Evaluate(clock));
            _MeshTransform.localPosition = localPos;

            yield return null;
        }

        // Returns the mesh to rest after the one-second shake.
        _MeshTransform.localPosition = Vector3.zero;
    }

    IEnumerator RevealFace()
    {
        _ScreamSFX.Play3D(this.transform.position);

        _FaceRevealed = true;
        StartCoroutine(ScaleUpTransform(_RightEye, 1.0f));
        yield return new WaitForSeconds(0.5f);
        // The mouth starts growing half a second after the eye.
        StartCoroutine(ScaleUpTransform(_Mouth, 1.0f));

    }

    IEnumerator ScaleUpTransform(Transform targetTransform, float time)
    {
        _FaceRevealSFX.Play3D(transform.position);

        float clock = 0.0f;

        while (clock < 1.0f)
        {
            // Dividing by time stretches the curve over that many seconds; the last step may take
            // clock just past 1.
            clock += Time.deltaTime / time;
            var scale = Mathf.LerpUnclamped(0.0f, 1.0f, _ScaleCurve.Evaluate(clock));
            // Only Y follows the curve; X and Z are set to 1 from the first frame.
            var localScale = new Vector3(1.0f, scale, 1.0f);
            targetTransform.localScale = localScale;

            yield return null;
        }
    }
}
