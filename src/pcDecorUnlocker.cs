/*
 * Unlocks one decor for the player through the first pcDecorManager found in the scene. The unlock
 * can happen at Start, when a "Player"-tagged object touches this object, on a pick-up message, or
 * on a direct call to DoUnlockDecor. Start first checks that the ID exists and is still locked,
 * and retires the component if either check fails. A successful unlock can show the manager's
 * unlock screen. It then retires the component, either by deactivating the GameObject or by
 * disabling only this script, as _DactivateWhenUnlocked selects.
 */
using UnityEngine;

// Component to unlock a given decor for the player
public class pcDecorUnlocker : MonoBehaviour {

  public string _DecorID = "";                // ID of the Decor/Hat/Skin to unlock

  public bool _ShowUnlockScreen = true;       // show the player collectible unlock screen when this happens?
  public bool _DactivateWhenUnlocked = true;  // after this unlocks, should this component deactivate?


  /// <summary>
  /// With Manual, only an outside call to DoUnlockDecor unlocks. PlayerEnterTrigger listens to
  /// trigger, collision and MsgPlayerPickedUp. OnStart unlocks at the end of Start.
  /// </summary>
  public EUnlockOn _UnlockOn;
  [System.Serializable]
  public enum EUnlockOn { Manual, PlayerEnterTrigger, OnStart }
  private pcDecorManager _DecorManager;

  private void Start() {
    _DecorManager = FindFirstObjectByType<pcDecorManager>();

    // The manager compares IDs in lower case. An unknown ID logs an error and retires the
    // component, so it can never fire.
    if (!_DecorManager.DoesDecorExist(_DecorID)) {
      UnityEngine.Debug.LogError("Decor Unlocker [" + gameObject.GetHierarchicalName() + "] has invalid DecorID: " + _DecorID);
      if (_DactivateWhenUnlocked)
        gameObject.SetActive(false);
      else
        this.enabled = false;
      return;
    }

    // The decor is already unlocked, or the manager's all-decors cheat is active, so the component
    // retires without showing the unlock screen.
    if (_DecorManager.IsDecorUnlocked(_DecorID)) {
      if (_DactivateWhenUnlocked)
        gameObject.SetActive(false);
      else
        this.enabled = false;
      return;
    }

    if (_UnlockOn == EUnlockOn.OnStart) {
      DoUnlockDecor();
    }
  }

  public void DoUnlockDecor() {
    // After the first unlock this object or script is disabled, so this guard turns later trigger,
    // collision or message callbacks into no-ops.
    if (!isActiveAndEnabled) return;

    if (_DecorManager.IsDecorUnlocked(_DecorID))
      return;       // uh, already unlocked :)

    _DecorManager.UnlockDecor(_DecorID);
    if (_ShowUnlockScreen) _DecorManager.ShowUnlockScreen(_DecorID);

    if (_DactivateWhenUnlocked)
      gameObject.SetActive(false);
    else
      this.enabled = false;
  }
  
  public void OnTriggerEnter(Collider other) {
    if (!isActiveAndEnabled) return;
    if(_UnlockOn == EUnlockOn.PlayerEnterTrigger && other.gameObject.CompareTag("Player")) {
      DoUnlockDecor();
    }
  }

  public void OnCollisionEnter(Collision collision) {
    if (!isActiveAndEnabled) return;
    if (_UnlockOn == EUnlockOn.PlayerEnterTrigger && collision.gameObject.CompareTag("Player")) {
      DoUnlockDecor();
    }
  }

  /// <summary>
  /// The player GameObject passed in is not used. Only the unlock mode decides whether this message
  /// unlocks.
  /// </summary>
  public void MsgPlayerPickedUp(GameObject inPlayerGo) {
    if (!isActiveAndEnabled) return;
    if (_UnlockOn == EUnlockOn.PlayerEnterTrigger) {
      DoUnlockDecor();
    }
  }


}
