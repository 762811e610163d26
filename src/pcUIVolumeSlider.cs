/*
 * Binds a UI slider to one volume channel of pcSoundManager on the same 0-10 step scale. OnEnable
 * shows the current step. Each change writes the rounded step back and stores the settings in
 * pcConfig, and it also saves the config when _SaveConfigOnChage is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class pcUIVolumeSlider : MonoBehaviour
{
  private Slider _Slider;

  public bool _SaveConfigOnChage = true;

  public EVolumeType _Type;


  [System.Serializable]
  public enum EVolumeType
  {
    Global,
    Music,
    SFX,
    Ambiance
  };

  //
  void Awake()
  {
    _Slider = GetComponent<Slider>();

    _Slider.minValue = 0;
    _Slider.maxValue = 10;

    // subscribe to callback
    _Slider.onValueChanged.AddListener(OnSliderValueChanged);
  }

  void OnEnable()
  {
    switch (_Type)
    {
      case EVolumeType.Global:
        // Assigning value raises onValueChanged when it differs from the slider's current value,
        // which writes the same volume back and saves it.
        _Slider.value = (float)pcSoundManager.Instance.GlobalVolumeInt;
        break;
      case EVolumeType.Music:
        // The read value is 0 while the music toggle key is off, so it is shown without
        // notifying, to avoid storing 0 as music volume.
        _Slider.SetValueWithoutNotify((float)pcSoundManager.Instance.MusicVolumeInt);
        break;
      case EVolumeType.SFX:
        _Slider.value = (float)pcSoundManager.Instance.SfxVolumeInt;
        break;
      case EVolumeType.Ambiance:
        // Ambiance also reads 0 while the toggle key is off, so it too is shown without notifying.
        _Slider.SetValueWithoutNotify((float)pcSoundManager.Instance.AmbianceVolumeInt);
        break;

    }
  }

  void OnSliderValueChanged( float inValue )
  {
    switch ( _Type )
    {
      case EVolumeType.Global:
        pcSoundManager.Instance.GlobalVolumeSet( Mathf.RoundToInt( inValue ) );
        break;
      case EVolumeType.Music:
        pcSoundManager.Instance.MusicVolumeSetTo(Mathf.RoundToInt(inValue));
        break;
      case EVolumeType.SFX:
        pcSoundManager.Instance.SfxAndAmbianceVolumeSetTo( Mathf.RoundToInt( inValue ) );
        break;
      case EVolumeType.Ambiance:
        // The ambiance slider uses the combined setter, so moving it changes the effect volume
        // too.
        pcSoundManager.Instance.SfxAndAmbianceVolumeSetTo( Mathf.RoundToInt(inValue) );
        break;

    }   

    pcSoundManager.Instance.SaveToConfig();

    if ( _SaveConfigOnChage )
      pcConfig.Instance.Save();
  }

  
}
