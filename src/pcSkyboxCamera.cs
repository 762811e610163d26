/*
 * Moves a background camera in step with the main camera at a reduced scale, so a small skybox
 * scene seems far away. Awake records both origins and can set up the camera stack. LateUpdate,
 * placed late by the execution order, copies the main camera's rotation and its scaled offset.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

[DefaultExecutionOrder(1000)]
public class pcSkyboxCamera : MonoBehaviour
{
  protected Camera _MainCamera;
  public LayerMask _BackgroundLayer;
  public Vector3 _WorldCenterPosition = new( 40, 0, 40 );
  public float _Scale = 100;

  Vector3 _MainCameraOrigin;
  Vector3 _MyOrigin;
  protected Camera _myCamera;
  public bool _SetupCameraSettingsOnAwake;

  void Awake()
  {
    _myCamera = GetComponent<Camera>();

    if (_MainCamera == null)
      _MainCamera = Camera.main;

    if (_MainCamera == null)
    {
      Debug.LogError("pcSkyBox Camera: failed to find MAin Camera, disabling;");
      gameObject.SetActive(false);
      return;
    }

    _MyOrigin = transform.position;
    _MainCameraOrigin = _WorldCenterPosition;

    // When enabled, the main camera becomes an overlay stacked on this one. This camera then draws
    // only the background layer, and the main camera stops drawing it.
    if ( _SetupCameraSettingsOnAwake )
    {  
      UniversalAdditionalCameraData mainCameraSettings = _MainCamera.GetComponent<UniversalAdditionalCameraData>();
      UniversalAdditionalCameraData rearCameraSettings = GetComponent<UniversalAdditionalCameraData>();
      mainCameraSettings.renderType = CameraRenderType.Overlay;
      rearCameraSettings.cameraStack.Add(_MainCamera);
      _myCamera.cullingMask = _BackgroundLayer;
      _MainCamera.cullingMask &= ~_BackgroundLayer;
    }
  }

  void LateUpdate()
  {
    SyncPosition();
  }

  private void SyncPosition()
  {
    // With the defaults, a main camera at (140, 0, 40) is 100 units from the center (40, 0, 40),
    // so this camera moves 1 unit from where it started.
    Vector3 offset = _MainCamera.transform.position - _MainCameraOrigin;
    transform.SetPositionAndRotation(_MyOrigin + (offset / _Scale), _MainCamera.transform.rotation);
  }
}
