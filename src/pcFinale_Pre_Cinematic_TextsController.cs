/*
 * Floats random localized side lines at fixed spots during the pre-finale cutscene. Start creates
 * one hidden canvas per child of _PositionsRoot. CutsceneLineStarted picks the line set for the
 * current cutscene line. Update then shows a random line from that set in a free slot after each
 * random interval, and scales each visible text along _ScaleCurve until _ShowDuration ends. As
 * with the faces controller, a negative _ShowTime marks a free slot.
 */
using K;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class pcFinale_Pre_Cinematic_TextsController : MonoBehaviour
{
    [System.Serializable]
    public class CTextInfo
    {
        public Vector3 _Pos;
        public GameObject _Object;
        public TextMeshProUGUI _Text;

        public float _ShowTime = -1f;
        public float _ScaleMul = 1;
    }

    [Header("Setup")]
    public string _LocalizationPrefix = "pcFinale_Pre_Cutscene_Side_";
    public GameObject _CanvasPrefab;
    public Transform _PositionsRoot;

    [Header("SEttings")]
    public float _ShowDuration = 5.0f;
    public float _SpawnIntervalMin = 1f;
    public float _SpawnIntervalMax = 2.0f;
    public AnimationCurve _ScaleCurve = new AnimationCurve();
    public float _ScaleMin = 0.75f;
    public float _ScaleMax = 1.25f;
    public List<Color> _Colors = new List<Color>();

    [Header("Runtime")]
    public List<CTextInfo> _Texts = new List<CTextInfo>();

    /// <summary>
    /// Lines for the current cutscene line. When it is empty, spawn timers still run but nothing is
    /// shown.
    /// </summary>
    private List<string> _CurrentLines = new List<string>();
    private float _NextSpawnTimer = 1f;



    void Start()
    {
        for(int f = 0; f < _PositionsRoot.childCount; ++f)
        {
            Transform t = _PositionsRoot.GetChild(f);
            CTextInfo ti = new CTextInfo();
            ti._Pos = t.position;
            ti._Object = Instantiate(_CanvasPrefab, t);
            ti._Object.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);

            // The prefab must contain a child named Text that holds a TextMeshProUGUI.
            ti._Text = ti._Object.GetChildComponentRecursive<TextMeshProUGUI>("Text");

            ti._Object.SetActive(false);

            _Texts.Add(ti);
        }

        _CanvasPrefab.gameObject.SetActive(false);
    }

    void Update()
    {
        _NextSpawnTimer -= Time.deltaTime;
        if(_NextSpawnTimer <= 0)
        {
            _NextSpawnTimer = Random.Range(_SpawnIntervalMin, _SpawnIntervalMax);

            // Lines are picked at random with repeats allowed, so the same line can show in two
            // slots at once.
            if(_CurrentLines.Count > 0)
            {
                ShowLine(_CurrentLines.ArrayRandomElement());
            }
        }

        for(int f = 0; f < _Texts.Count; ++f)
        {
            CTextInfo fi = _Texts[f];

            if(fi._ShowTime >= 0)
            {
                fi._ShowTime += Time.deltaTime;
                if(fi._ShowTime < _ShowDuration)
                {
                    // For example, with duration 5 and show time 1, the scale is the slot factor
                    // times the curve value at 0.2.
                    fi._Object.transform.localScale = Vector3.one * fi._ScaleMul * _ScaleCurve.Evaluate(fi._ShowTime / _ShowDuration);
                }
                else
                {
                    fi._ShowTime = -1f;
                    fi._Object.SetActive(false);
                }
            }
        }
    }

    public void CutsceneLineStarted(int inLine)
    {
        string id = _LocalizationPrefix + inLine;
        if(pcCutsceneLinesLibrary.Instance.HasKey(id))
        {
            _CurrentLines = pcCutsceneLinesLibrary.Instance.GetLines(id);
        }
        else
        {
            _CurrentLines.Clear();
        }
    }

    private void ShowLine(string inText)
    {
        CTextInfo fi = GetNewRandomTextInfo();
        if(fi != null)
        {
            // If no slot is free the line is dropped rather than queued.
            fi._Text.text = inText;
            // The int version of Random.Range excludes the upper bound, so the index covers every
            // entry in _Colors.
            fi._Text.color = _Colors[Random.Range(0, _Colors.Count)];

            fi._ShowTime = 0;
            fi._ScaleMul = Random.Range(_ScaleMin, _ScaleMax);

            fi._Object.SetActive(true);
            // Starts at zero scale so Update can grow it along the curve from the first frame.
            fi._Object.transform.localScale = Vector3.zero;
        }
    }

    private CTextInfo GetNewRandomTextInfo()
    {
        List<CTextInfo> validInfos = new List<CTextInfo>();

        for(int f = 0; f < _Texts.Count; ++f)
        {
            if(_Texts[f]._ShowTime < 0)
            {
                validInfos.Add(_Texts[f]);
            }
        }

        return validInfos.ArrayRandomElement();
    }
}
