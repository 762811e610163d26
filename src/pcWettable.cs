/*
 * Tracks whether an object is soaked. Soak sets the flag once, sends MsgGotSoaked to this object
 * (pcFlammable uses it to extinguish), broadcasts to ISomethingGotSoaked handlers and tints the
 * material. UnSoak clears the flag and removes the tint. HasEverBeenSoaked stays true afterward.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcWettable : MonoBehaviour
{
    public bool _ChangeColorOnSoaked = true;
    public Color _SoakColor = Color.blue;
    public Transform _CustomSoakedVFXCenter;

    protected pcObjectMaterialAffector _myMaterialAffector;

    public bool IsSoaked { get; private set; }
    public bool HasEverBeenSoaked { get; private set; }

    [ContextMenu("Soak")]
    public void Soak()
    {
        if (IsSoaked)
            return;
        IsSoaked = true;
        HasEverBeenSoaked = true;

        gameObject.SendMessage("MsgGotSoaked", SendMessageOptions.DontRequireReceiver);
        pcEventSystem.Execute<ISomethingGotSoaked>(null, delegate (ISomethingGotSoaked i, BaseEventData d)
        {
            i.OnSomethingGotSoaked(this);
        });

        if (_ChangeColorOnSoaked)
        {
            // The colour is registered under this component, so UnSoak can remove just this tint.
            _myMaterialAffector.SetColor(this, _SoakColor);
        }
    }

    [ContextMenu("UnSoak")]
    public void UnSoak()
    {
        if (!IsSoaked)
            return;
        IsSoaked = false;
        
        if (_ChangeColorOnSoaked)
        {
            _myMaterialAffector.UnsetColor(this);
        }
    }
    
    void Start()
    {
        // The affector is fetched or added in Start and shared with pcFlammable on the same
        // object.
        _myMaterialAffector = K.Unity.GetOrAddComponent<pcObjectMaterialAffector>(gameObject);
    }
}
