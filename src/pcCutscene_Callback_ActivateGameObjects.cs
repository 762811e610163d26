/*
 * In its Callback override, sets every assigned GameObject active or inactive according to
 * _SetActiveTo, skipping empty array slots.
 */
using UnityEngine;

public class pcCutscene_Callback_ActivateGameObjects : pcCutscene_Callback_Base
{
  [Header("Target")]
  public GameObject[] _GameObjects;
  public bool _SetActiveTo = true;


  //
  protected override void Callback()
  {
    for ( int i=0; i < _GameObjects.Length; ++i )
    {
      if ( _GameObjects[i] )
        _GameObjects[i].SetActive(_SetActiveTo);
    }
  }
}
