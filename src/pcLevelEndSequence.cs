/*
 * Runs the end-of-level celebration. PlayEndSequence takes the level definition's dialogue lines,
 * face sprites and voice clips, starts the jingle and the timed sound and particle coroutines, and
 * hands camera work to a sibling pcLevelEndStyle_ZoomAndSpin when that style is chosen. That
 * component calls back TriggerSparkleWave and TriggerWiggleWave. The wiggle wave sweeps a front
 * across the scene's pcLevelEnd_ObjectWiggle objects and back, then RevealFace shows the face and
 * the first line. From there Update pages through the lines on the proceed button and calls
 * TriggerEndCanvas once the last line has finished, using _CurrentLine, _CurrentLineFinished and
 * _WaitingForInput, which RevealFace, Update and OnTextShowed share.
 */
using Cinemachine;
using System.Collections;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Febucci.UI;
using UnityEngine.Events;
using TMPro;
using PC;

public class pcLevelEndSequence : MonoBehaviour
{
    /// <summary>
    /// Found on the same GameObject in Awake; PlayEndSequence only uses it when the level's style
    /// is ZoomAndSpin.
    /// </summary>
    pcLevelEndStyle_ZoomAndSpin _ZoomAndSpin;
    /// <summary>
    /// Collected once in Awake, so only wiggle objects that already exist in the scene at that
    /// moment take part in the wave.
    /// </summary>
    pcLevelEnd_ObjectWiggle[] _Wiggles;
    Camera _MainCamera;
    /// <summary>
    /// Origin and target are the lowest and highest corners found by FindFarthestObjectAlongAxis; x
    /// holds world X, z holds world Z, and y is always 0.
    /// </summary>
    Vector3 _WavePositionOrigin = Vector3.zero;
    Vector3 _WavePosition = Vector3.zero;
    Vector3 _WavePositionTarget = Vector3.zero;
    /// <summary>
    /// Each enabled axis is tested separately, so with both flags on an object is triggered when
    /// the front passes it on either axis.
    /// </summary>
    public bool _ZDirectionWave = true;
    public bool _XDirectionWave;

    [Header("Camera")]
    public CinemachineVirtualCamera _VirtualCamera;
    public Transform _CameraAnchor;

    [Header("Jingle SFX")]
    public CAudioClipList _LevelEndJingle;
    public CAudioClipList _KidsCheering; // Clapping and Cheering
    public CAudioClipList _Firecracker;
    public CAudioClipList _WhooshSound;

    [Header("Clean Particles")]
    public Transform _CleanParticleHolder;
    /// <summary>
    /// Played one after another, in child order, by SparkleWave.
    /// </summary>
    ParticleSystem[] _CleanParticles;
    int _ParticlesPlayed = 0;

    [Header("CelebrationParticles")]
    public Transform _CelebrationParticleHolder;
    ParticleSystem[] _CelebrationParticles;

    public Transform _CameraCelebrationParticleHolder;
    /// <summary>
    /// Awake reparents this holder under the main camera, so these bursts stay in view while the
    /// camera spins.
    /// </summary>
    ParticleSystem[] _CameraCelebrationParticles;

    [Header("Face")]
    public AnimationCurve _ScaleCurve;
    public RectTransform _RightEye;
    public RectTransform _LeftEye;
    public RectTransform _Mouth;

    private Image _RightEyeImage;
    private Image _LeftEyeImage;
    private Image _MouthImage;

    public CAudioClipList _FacePops;
    public CAudioClipList _FaceVoice;

    public CAudioClipList _SparkleSound;
    public CAudioClipList _SparkleSound2;
    public CAudioClipList _SparkleSound3;

    public CAudioClipList _WigglePops;
    /// <summary>
    /// Seconds since the last wiggle pop; a pop plays once it exceeds _WigglePopFrequency, so about
    /// ten pops per second at most, and never more than one per frame.
    /// </summary>
    float _WigglePopClock;
    /// <summary>
    /// Seconds each half of the wiggle wave takes, outward and back.
    /// </summary>
    float _WaveTime = 1.5f;
    float _WigglePopFrequency = 0.1f;
    Vector2 _WigglePopPitchRange = new Vector2(0.2f, 0.4f);

    [Header("Dialogue")]
    public CanvasGroup _FaceTextCanvasGroup;
    public TextMeshProUGUI _FaceTextMeshPro;
    public TextAnimatorPlayer _FaceTextAnimator;
    /// <summary>
    /// Set by OnTextShowed when the typewriter finishes a line; cleared whenever a new line starts.
    /// </summary>
    bool _CurrentLineFinished;
    int _CurrentLine;
    /// <summary>
    /// Replaced by PlayEndSequence from the cutscene library, or filled by Start with the prefab's
    /// own text if it is still empty.
    /// </summary>
    List<string> _Lines = new List<string>();

    /// <summary>
    /// Action names are read from the cutscene manager singleton on each access rather than cached.
    /// </summary>
    protected string ProceedButton
    {
        get { return pcCutsceneManager.Instance._ProceedButton; }
    }

    protected string SkipButton
    {
        get { return pcCutsceneManager.Instance._SkipButton; }
    }
    Player _RewiredPlayer;
    bool _WaitingForInput;
    float _InputClock;
    /// <summary>
    /// A press is accepted only after more than 0.25s of waiting since the last accepted press; the
    /// clock starts at zero, so this also applies to the first press.
    /// </summary>
    float _InputCooldown = 0.25f;
    private void Awake()
    {
        _MainCamera = Camera.main;
        _RewiredPlayer = pcEngineObject.DefaultRewiredPlayer;

        _ZoomAndSpin = GetComponent<pcLevelEndStyle_ZoomAndSpin>();
        _Wiggles = FindObjectsOfType<pcLevelEnd_ObjectWiggle>();

        // The face stays at zero scale and the text fully transparent until RevealFace scales and
        // fades them in.
        HideFace();
        _FaceTextCanvasGroup.alpha = 0f;

        _CleanParticles = _CleanParticleHolder.GetComponentsInChildren<ParticleSystem>();
        _CelebrationParticles = _CelebrationParticleHolder.GetComponentsInChildren<ParticleSystem>();
        _CameraCelebrationParticles = _CameraCelebrationParticleHolder.GetComponentsInChildren<ParticleSystem>();

        // Reset to zero local position and rotation so the bursts sit exactly at the camera.
        _CameraCelebrationParticleHolder.parent = _MainCamera.transform;
        _CameraCelebrationParticleHolder.localPosition = Vector3.zero;
        _CameraCelebrationParticleHolder.localRotation = Quaternion.identity;

        _RightEyeImage = _RightEye.GetComponent<Image>();
        _LeftEyeImage = _LeftEye.GetComponent<Image>();
        _MouthImage = _Mouth.GetComponent<Image>();
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable so re-enabling the component never adds a second
        // listener.
        _FaceTextAnimator.onTextShowed.AddListener(OnTextShowed);
    }

    private void OnDisable()
    {
        _FaceTextAnimator.onTextShowed.RemoveListener(OnTextShowed);
    }

    // Start is called before the first frame update
    void Start()
    {
        // If, after importing, there are no custom lines from the levelDef, then just grab the text that's engineered into the prefab
        if(_Lines.Count == 0)
        {
            _Lines.Add(_FaceTextMeshPro.text);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // True only from RevealFace until the dialogue ends.
        if (_WaitingForInput)
        {
            _InputClock += Time.deltaTime;

            // Both the button press and the cooldown must hold in the same frame; a press during
            // the cooldown is dropped, not queued.
            if (pcEngineObject.DefaultRewiredPlayer.GetButtonDown(ProceedButton) && _InputClock > _InputCooldown)
            {
                // A press while a line is still typing completes it; the next press moves on to
                // the following line.
                if(_CurrentLineFinished)
                {
                    // Advance to next line if it exis
                    if(_CurrentLine < _Lines.Count)
                    {
                        _FaceVoice.Play();
                        _FaceTextAnimator.ShowText(_Lines[_CurrentLine]);
                        _CurrentLine++;
                        _CurrentLineFinished = false;
                    }
                    // Otherwise, end cutscene
                    else
                    {
                        _WaitingForInput = false;

                        // Fire an event that tells the UI that this cutscene has ended so the UI can update
                        pcLevelLogic_CU.InstanceCU.TriggerEndCanvas();
                    }
                }
                else
                {
                    // The flag stays false here; it becomes true through OnTextShowed once the
                    // animator reports the text shown.
                    _CurrentLineFinished = false;
                    _FaceTextAnimator.SkipTypewriter();
                }
                // Reset only on accepted presses, so the cooldown counts from the last one.
                _InputClock = 0f;
            }

            // Ends without a press as soon as the final line finishes typing. With two lines,
            // after the second is shown _CurrentLine is 2, so the end canvas fires the moment
            // OnTextShowed sets the flag.
            if(_CurrentLineFinished && _CurrentLine >= _Lines.Count)
            {
                _WaitingForInput = false;

                // Fire an event that tells the UI that this cutscene has ended so the UI can update
                pcLevelLogic_CU.InstanceCU.TriggerEndCanvas();
            }
        }
    }

    /// <summary>
    /// Entry point for the sequence. Each override is applied only when the level definition
    /// supplies it; otherwise the prefab's sprites, voice and text stay.
    /// </summary>
    public void PlayEndSequence(pcLevelDefinition inLvlDef)
    {
        string cutsceneID = inLvlDef._OutroFaceCutsceneID;
        EEndSequenceStyle endSequenceStyle = inLvlDef._EndSequenceStyle;

        // Import the cutscene as long as it's not empty.
        if(!string.IsNullOrEmpty(cutsceneID))
        {
            // A null result leaves _Lines as it was.
            List<string> lines = pcCutsceneLinesLibrary.Instance.GetLines(cutsceneID);
            if(lines != null)
            {
                _Lines = lines;
            }
        }

        // Custom Face
        if (inLvlDef._Mouth != null)
        {
            _MouthImage.sprite = inLvlDef._Mouth;
        }
        if (inLvlDef._RightEye != null)
        {
            _RightEyeImage.sprite = inLvlDef._RightEye;
        }
        if (inLvlDef._LeftEye != null)
        {
            _LeftEyeImage.sprite = inLvlDef._LeftEye;
        }

        // Clips and pitch are replaced together; _FaceDialogueSFX is read for its Length, so it
        // must not be null.
        if(inLvlDef._FaceDialogueSFX.Length > 0)
        {
            _FaceVoice._Clips = inLvlDef._FaceDialogueSFX;
            _FaceVoice._Pitch = inLvlDef._FaceDialogueSFX_Pitch;
        }

        // Timeline from here: jingle at 0s, both celebration routines at 2s, cheering and whoosh
        // at 2.5s, clean particles at 6.5s and sparkle sounds at 7.5s, 8.25s and 9s.
        _LevelEndJingle.Play();
        StartCoroutine(PlayKidsCheering());
        StartCoroutine(CelebrationParticlesRoutine());
        StartCoroutine(CameraCelebrationParticlesRoutine());
        

        // With any other style this component starts no wiggle wave itself, so the face and
        // dialogue wait for some other caller of TriggerWiggleWave.
        if (endSequenceStyle == EEndSequenceStyle.ZoomAndSpin)
        {
            _ZoomAndSpin.TriggerEndSequence();
        }
    }

    IEnumerator PlayKidsCheering()
    {
        yield return new WaitForSeconds(2.5f);

        _KidsCheering.Play();
        _WhooshSound.Play();
        yield return new WaitForSeconds(2f);

        // Started at about 4.5s; SparkleWave adds its own 2s delay.
        StartCoroutine(SparkleWave());
    }

    /// <summary>
    /// Pops in the right eye at 0s, the left eye at 0.5s and the mouth at 1s, then shows the first
    /// line at 2s. It reads _Lines[_CurrentLine], so _Lines needs at least one entry.
    /// </summary>
    IEnumerator RevealFace()
    {
        StartCoroutine(ScaleUpTransform(_RightEye, 1f));
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(ScaleUpTransform(_LeftEye, 1f));
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(ScaleUpTransform(_Mouth, 1f));
        yield return new WaitForSeconds(1f);

        _FaceTextAnimator.ShowText(_Lines[_CurrentLine]);
        _CurrentLine++;

        StartCoroutine(FadeInCanvasGroup(_FaceTextCanvasGroup));
        _FaceVoice.Play();

        // Input opens only now, after the first line has started typing.
        _WaitingForInput = true;
        _CurrentLineFinished = false;
    }
    protected void OnTextShowed()
    {
        _CurrentLineFinished = true;
    }
    /// <summary>
    /// Zero scale hides each part completely; ScaleUpTransform later brings it back.
    /// </summary>
    void HideFace()
    {
        _RightEye.localScale = Vector3.zero;
        _LeftEye.localScale = Vector3.zero;
        _Mouth.localScale = Vector3.zero;
    }
    /// <summary>
    /// Only Y animates: X and Z jump to 1 on the first frame. With time 1 at 60 fps the loop runs
    /// about 60 frames, and on the last frame clock may pass 1 slightly.
    /// </summary>
    IEnumerator ScaleUpTransform(RectTransform targetTransform, float time)
    {
        // Each pop gets a slightly different pitch, between 0.98 and 1.03.
        _FacePops._Pitch = Random.Range(0.98f, 1.03f);
        _FacePops.Play();

        float clock = 0;
        while(clock < 1)
        {
            clock += Time.deltaTime / time;

            // This scale goes out of bounds of 0 and 1 because of easing, so we use
            // "LerpUnclamped"
            float _targetScaleY = Mathf.LerpUnclamped(0f, 1f, _ScaleCurve.Evaluate(clock));

            Vector3 targetScale = new Vector3(1f, _targetScaleY, 1f);
            targetTransform.localScale = targetScale;
            yield return null;
        }
    }
    /// <summary>
    /// Advancing at twice deltaTime makes the fade last about 0.5s; alpha follows the clock
    /// directly.
    /// </summary>
    IEnumerator FadeInCanvasGroup(CanvasGroup canvasGroup)
    {
        float clock = 0;
        while (clock < 1)
        {
            clock += Time.deltaTime * 2f;

            canvasGroup.alpha = clock;

            yield return null;
        }
    }
    public void SetFaceTest(string text)
    {
        _FaceTextMeshPro.text = text;
    }
    /// <summary>
    /// Starts again from fully transparent, so the new text fades in the same way as the first
    /// line.
    /// </summary>
    public void RefreshFaceText()
    {
        _FaceTextCanvasGroup.alpha = 0f;
        StartCoroutine(FadeInCanvasGroup(_FaceTextCanvasGroup));
    }
    /// <summary>
    /// Bounds must be computed before the wave starts, because WiggleWave lerps between them.
    /// </summary>
    public void TriggerWiggleWave()
    {
        FindFarthestObjectAlongAxis();
        StartCoroutine(WiggleWave());
    }
    /// <summary>
    /// Only the bounds are updated here; the sparkle particles themselves are started by
    /// PlayKidsCheering.
    /// </summary>
    public void TriggerSparkleWave()
    {
        FindFarthestObjectAlongAxis();
    }

    // This coroutine will start playing firecrackers
    IEnumerator CelebrationParticlesRoutine()
    {
        // Bursts of 3 every 0.5s after a 2s wait. With 7 particles: 0-2 at 2.0s, 3-5 at 2.5s, 6 at
        // 3.0s, with one firecracker sound per burst; with none, nothing plays.
        float timeSinceStart = 2f;
        float timeBetweenParticles = 0.5f;
        int numberOfParticlesToPlayInBurst = 3;

        int particleNumber = 0;

        yield return new WaitForSeconds(timeSinceStart);

        while (particleNumber < _CelebrationParticles.Length)
        {
            for (int i = 0; i < numberOfParticlesToPlayInBurst; i++)
            {
                // Guards the last, partial burst when the count is not a multiple of 3.
                if (particleNumber < _CelebrationParticles.Length)
                {
                    _CelebrationParticles[particleNumber].Play();
                }
                particleNumber++;
            }
            _Firecracker.Play();
            yield return new WaitForSeconds(timeBetweenParticles);
        }
    }

    // This coroutine will start playing firecrackers
    IEnumerator CameraCelebrationParticlesRoutine()
    {
        // Same pattern with 0.3s spacing; both routines share _Firecracker, so their first bursts
        // sound together at 2s.
        float timeSinceStart = 2f;
        float timeBetweenParticles = 0.3f;
        int numberOfParticlesToPlayInBurst = 3;

        int particleNumber = 0;

        yield return new WaitForSeconds(timeSinceStart);

        while (particleNumber < _CameraCelebrationParticles.Length)
        {
            for (int i = 0; i < numberOfParticlesToPlayInBurst; i++)
            {
                if (particleNumber < _CameraCelebrationParticles.Length)
                {
                    _CameraCelebrationParticles[particleNumber].Play();
                }
                particleNumber++;
            }
            _Firecracker.Play();
            yield return new WaitForSeconds(timeBetweenParticles);
        }
    }
    
    void PlayWigglePopSFX()
    {
        // Restarting the clock spaces the next pop at least _WigglePopFrequency later.
        _WigglePopClock = 0f;
        _WigglePops._Pitch = Random.Range(_WigglePopPitchRange.x, _WigglePopPitchRange.y);
        _WigglePops.Play();
    }

    /// <summary>
    /// After 0.5s the front moves from origin to target over _WaveTime, triggering each object it
    /// passes. It holds 0.25s, resets all objects, then sweeps back and starts RevealFace. With the
    /// default 1.5s that is about 3.75s in all.
    /// </summary>
    IEnumerator WiggleWave()
    {
        yield return new WaitForSeconds(0.5f);

        float waveTime = _WaveTime;
        float waveClock = 0;

        // Preloading the clock means the first frame of the wave pops at once.
        _WigglePopClock = _WigglePopFrequency;
        // Move the wiggle wave outwards. 
        while (waveClock < 1f)
        {
            waveClock += Time.deltaTime / waveTime;
            _WigglePopClock += Time.deltaTime;

            if(_WigglePopClock > _WigglePopFrequency)
            {
                PlayWigglePopSFX();
            }

            // Vector3.Lerp clamps its t, so a waveClock just over 1 still yields the target.
            _WavePosition = Vector3.Lerp(_WavePositionOrigin, _WavePositionTarget, waveClock);

            for (int i = 0; i < _Wiggles.Length; i++)
            {
                if (_Wiggles[i].DidWiggle() == false)
                {
                    Vector3 wiggleTargetPos = _Wiggles[i].transform.position;

                    // Example: origin z -5 and target z 5; at waveClock 0.5 the front is at z 0,
                    // so every not-yet-wiggled object with z at or below 0 triggers.
                    if(_ZDirectionWave && wiggleTargetPos.z <= _WavePosition.z) // The world Z axis acts as the wave's Y axis
                    {
                        _Wiggles[i].TriggerWiggle();
                    }

                    if (_XDirectionWave && wiggleTargetPos.x <= _WavePosition.x)
                    {
                        _Wiggles[i].TriggerWiggle();
                    }
                }
            }

            yield return null;
        }

        // Pause at the end of the wave, then remove the bubble wrap.
        yield return new WaitForSeconds(0.25f);
        // Every object is reset before the return sweep, which again only triggers those whose
        // DidWiggle reports false.
        for (int i = 0; i < _Wiggles.Length; i++)
        {
            _Wiggles[i].ResetWiggle();
        }

        // Pull the wave back in.
        while (waveClock > 0)
        {
            // waveClock can dip below 0 on the last frame; the clamped Lerp then returns the
            // origin.
            waveClock -= Time.deltaTime / waveTime;
            _WigglePopClock += Time.deltaTime;

            if (_WigglePopClock > _WigglePopFrequency)
            {
                PlayWigglePopSFX();
            }

            _WavePosition = Vector3.Lerp(_WavePositionOrigin, _WavePositionTarget, waveClock);

            for (int i = 0; i < _Wiggles.Length; i++)
            {
                if (_Wiggles[i].DidWiggle() == false)
                {
                    Vector3 wiggleTargetPos = _Wiggles[i].transform.position;

                    // The comparisons flip because the front now travels from the highest corner
                    // back toward the lowest.
                    if (_ZDirectionWave && wiggleTargetPos.z >= _WavePosition.z) // The world Z axis acts as the wave's Y axis
                    {
                        _Wiggles[i].TriggerWiggle();
                    }

                    if(_XDirectionWave && wiggleTargetPos.x >= _WavePosition.x)
                    {
                        _Wiggles[i].TriggerWiggle();
                    }
                }
            }

            yield return null;
        }

        // The face reveal is chained to the end of the return sweep.
        StartCoroutine(RevealFace());
    }

    /// <summary>
    /// After 2s the clean particles start 0.075s apart; 20 particles take 1.5s. The sound routine
    /// runs alongside and starts its first sound 1s in.
    /// </summary>
    IEnumerator SparkleWave()
    {
        yield return new WaitForSeconds(2f);

        float timeBetweenParticles = 0.075f;

        StartCoroutine(PlaySparkleSound());

        for (int i = 0; i < _CleanParticles.Length; i++)
        {
            _CleanParticles[i].Play();
            yield return new WaitForSeconds(timeBetweenParticles);
        }
    }
    IEnumerator PlaySparkleSound()
    {
        yield return new WaitForSeconds(1f);
        _SparkleSound.Play();

        yield return new WaitForSeconds(0.75f);
        _SparkleSound2.Play();

        yield return new WaitForSeconds(0.75f);
        _SparkleSound3.Play();
    }

    /// <summary>
    /// The starting values bound the result: a minimum can never exceed 1000 and a maximum never
    /// drops below 0. With every object at x from -8 to -2, minX is -8 and maxX stays 0; with no
    /// objects the origin is (1000, 0, 1000) and the target is zero.
    /// </summary>
    void FindFarthestObjectAlongAxis()
    {
        float minX = 1000f;
        float minY = 1000f;

        float maxX = 0f;
        float maxY = 0f;
        for (int i = 0; i < _Wiggles.Length; i++)
        {
            Vector3 wiggleTargetPos = _Wiggles[i].transform.position;

            // Get lowest x value
            if(wiggleTargetPos.x <= minX)
                minX = wiggleTargetPos.x;

            // Get lowest y value
            if (wiggleTargetPos.z <= minY) // The world Z axis acts as the wave's Y axis
                minY = wiggleTargetPos.z;


            // Get highest x value
            if (wiggleTargetPos.x >= maxX)
                maxX = wiggleTargetPos.x;

            // Get highest y value
            if (wiggleTargetPos.z >= maxY) // The world Z axis acts as the wave's Y axis
                maxY = wiggleTargetPos.z;
        }

        // The front is put back at the origin, so each wave starts from the lowest corner.
        _WavePosition = new Vector3(minX, 0f, minY);
        _WavePositionOrigin = _WavePosition;

        _WavePositionTarget = new Vector3(maxX, 0f, maxY);
    }
}
