/*
 * Spawns random faces at fixed spots in the pre-finale cinematic. Start creates one hidden face
 * instance under each child of _PositionsRoot and stores its sprite renderers in _Faces. Update
 * starts a face on a free spot after each random interval and scales the visible faces along
 * _ScaleCurve over _ShowDuration. Each face is hidden again once its time is up. A slot is free
 * while its _ShowTime is negative, and this one field is both its free marker and its show timer.
 */
using K;
using System.Collections.Generic;
using UnityEngine;

public class pcFinale_Pre_Cinematic_FacesController : MonoBehaviour
{
    [System.Serializable]
    public class CFaceDefinition
    {
        public Sprite _EyeLeft;
        public Sprite _EyeRight;
        public Sprite _Mouth;
    }

    [System.Serializable]
    public class CFaceInfo
    {
        public Vector3 _Pos;
        public GameObject _FaceObject;
        public SpriteRenderer _EyeLeft;
        public SpriteRenderer _EyeRight;
        public SpriteRenderer _Mouth;

        /// <summary>
        /// -1 marks the slot as free. Values of 0 and up are the seconds since the face was shown.
        /// </summary>
        public float _ShowTime = -1f;
        /// <summary>
        /// A random size factor picked on each show, multiplied with the curve value.
        /// </summary>
        public float _ScaleMul = 1;
    }

    [Header("Setup")]
    public GameObject _FacePrefab;
    public Transform _PositionsRoot;
    public List<CFaceDefinition> _FaceDefinitions = new List<CFaceDefinition>();

    [Header("SEttings")]
    public float _ShowDuration = 3.0f;
    public float _SpawnIntervalMin = 1.4f;
    public float _SpawnIntervalMax = 2.0f;
    public AnimationCurve _ScaleCurve = new AnimationCurve();
    public float _ScaleMin = 0.75f;
    public float _ScaleMax = 1.25f;

    [Header("Runtime")]
    public List<CFaceInfo> _Faces = new List<CFaceInfo>();

    /// <summary>
    /// The first face appears after one second, and the spawn intervals after that are random.
    /// </summary>
    private float _NextFaceSpawnTimer = 1f;


    void Start()
    {
        for(int f = 0; f < _PositionsRoot.childCount; ++f)
        {
            Transform t = _PositionsRoot.GetChild(f);
            CFaceInfo fi = new CFaceInfo();
            fi._Pos = t.position;
            fi._FaceObject = Instantiate(_FacePrefab, t);
            fi._FaceObject.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);

            // The three renderers are found by child name, so the prefab must contain objects
            // named EyeLeft, EyeRight and Mouth.
            fi._EyeLeft = fi._FaceObject.GetChildComponentRecursive<SpriteRenderer>("EyeLeft");
            fi._EyeRight = fi._FaceObject.GetChildComponentRecursive<SpriteRenderer>("EyeRight");
            fi._Mouth = fi._FaceObject.GetChildComponentRecursive<SpriteRenderer>("Mouth");

            fi._FaceObject.SetActive(false);

            _Faces.Add(fi);
        }

        // The prefab is hidden after cloning, so the clones start from an active prefab and get
        // hidden one by one.
        _FacePrefab.gameObject.SetActive(false);
    }

    void Update()
    {
        _NextFaceSpawnTimer -= Time.deltaTime;
        if(_NextFaceSpawnTimer <= 0)
        {
            // The next interval is picked even when no slot is free, so a spawn is skipped rather
            // than delayed.
            _NextFaceSpawnTimer = Random.Range(_SpawnIntervalMin, _SpawnIntervalMax);

            CFaceInfo fi = GetNewRandomFaceInfo();
            if(fi != null)
            {
                ShowFace(fi, _FaceDefinitions.ArrayRandomElement());
            }
        }

        for(int f = 0; f < _Faces.Count; ++f)
        {
            CFaceInfo fi = _Faces[f];

            if(fi._ShowTime >= 0)
            {
                fi._ShowTime += Time.deltaTime;
                if(fi._ShowTime < _ShowDuration)
                {
                    // The curve is sampled at normalised time. For example, with duration 3, show
                    // time 1.5 and factor 1.2, the scale is 1.2 times the curve value at 0.5.
                    fi._FaceObject.transform.localScale = Vector3.one * fi._ScaleMul * _ScaleCurve.Evaluate(fi._ShowTime / _ShowDuration);
                }
                else
                {
                    // Resetting to -1 puts the slot back in the free pool for
                    // GetNewRandomFaceInfo.
                    fi._ShowTime = -1f;
                    fi._FaceObject.SetActive(false);
                }
            }
        }
    }

    private void ShowFace(CFaceInfo inInfo, CFaceDefinition inDef)
    {
        inInfo._EyeLeft.sprite = inDef._EyeLeft;
        inInfo._EyeRight.sprite = inDef._EyeRight;
        inInfo._Mouth.sprite = inDef._Mouth;

        inInfo._ShowTime = 0;
        inInfo._ScaleMul = Random.Range(_ScaleMin, _ScaleMax);

        inInfo._FaceObject.SetActive(true);
        // Starts at zero scale so nothing flashes at full size before Update applies the curve.
        inInfo._FaceObject.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Collects the slots whose _ShowTime is negative and picks one at random. When every slot is
    /// busy the list is empty, and Update shows a face only when a non-null slot comes back.
    /// </summary>
    private CFaceInfo GetNewRandomFaceInfo()
    {
        List<CFaceInfo> validInfos = new List<CFaceInfo>();

        for(int f = 0; f < _Faces.Count; ++f)
        {
            if(_Faces[f]._ShowTime < 0)
            {
                validInfos.Add(_Faces[f]);
            }
        }

        return validInfos.ArrayRandomElement();
    }
}
