/*
 * Boots the PlayStation side once per run. The first instance to reach Start keeps itself across
 * scene loads and registers as sInstance. It then hooks user setup to Rewired's InitializedEvent
 * and loads the next scene. Later copies destroy themselves in Start. Static helpers expose the
 * user id and name, and a coroutine polls GetUserID every frame until it returns a positive id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

[DefaultExecutionOrder(-1600)]  // 1600 is 100% needed beacuse this needs to init BEFORE Rewired Input System
public class CPlaystationSDK : MonoBehaviour
{
    [Header("After Initialization")]
    public GameObject _AfterInitEnableGO;
    public string _NextScene = "pcSplashScreens";

    private bool initialized = false;
    public static CPlaystationSDK sInstance;
    /// <summary>
    /// True only after Initialize has run on the registered instance; false whenever no instance
    /// exists.
    /// </summary>
    public static bool Initialized { get { return sInstance != null && sInstance.initialized; } }
    public static CPlaystationSDK Get()
    {
        return sInstance;
    }

    void Awake()
    {
        
    }
    /// <summary>
    /// The duplicate check runs in Start, so a second copy still gets its Awake. DestroyImmediate
    /// then removes it before it can register or subscribe to anything.
    /// </summary>
    void Start()
    {
        if (sInstance != null)
        {
            Debug.LogError("\nCPlaystationSDK: duplicate Created, destroing self!");
            DestroyImmediate(this.gameObject);
            return;
        }
        // Kept across scene loads because FinishInitAndGoToNextScene replaces the current scene
        // right after setup.
        GameObject.DontDestroyOnLoad(this.gameObject);
        Debug.Log("                        ####                                  \r\n" +
            "##########                            \r\n###############                       \r\n########  #######                     \r\n" +
            "########   #######                    \r\n########   ########                   \r\n########   ########                   \r\n" +
            "########   ########                   \r\n########   ########                   \r\n########   ########                   \r\n" +
            "########   #######                    \r\n                                          ++++########                              \r\n" +
            "                                    ++++++++++########  ###############             \r\n" +
            "                                ---------++   ########+++++####     ######          \r\n" +
            "                              --------       -########+++        #########          \r\n" +
            "                               ---------------########      +++++++++++             \r\n" +
            "                                    --------- ######## ----+++++++                  \r\n" +
            "########-------                       \r\n###--                            ");


        // Registered before Initialize, so Get already returns this object while setup runs.
        sInstance = this;
        Initialize();
    }

    void OnDestroy()
    {
        // Only the registered instance subscribed to InitializedEvent, so only it stops UDS and
        // unsubscribes here.
        if (sInstance == this)
        {
            StopUDS();
            Rewired.ReInput.InitializedEvent -= InitializeUser;
        }
    }

    /// <summary>
    /// The optional object is activated before the scene load starts, so it is already active when
    /// _NextScene arrives.
    /// </summary>
    void FinishInitAndGoToNextScene() {
        // always enable this is specified, we're good to go now :)
        if (_AfterInitEnableGO) {
            _AfterInitEnableGO.gameObject.SetActive(true);
        }

        // load splash screens
        SceneManager.LoadScene(_NextScene);
    }

    /// <summary>
    /// Initialize all integrated SDKs
    /// </summary>
    private void Initialize() {

        // Only attempt to initialize once if we are already in the process of initializing.
        if (initialized) return;

        Rewired.ReInput.InitializedEvent += InitializeUser; // add in Rewired's initialize after everything in this is initted.
        // Rewired may already be ready before this subscription, so InitializeUser is also called
        // directly in that case.
        if (Rewired.ReInput.isReady) InitializeUser();
        // The flag is set before the scene change, so a repeated Initialize call returns early
        // instead of subscribing twice.
        initialized = true;

        // assuming Sony Initialization is okay - go to next screen in the series of "Legal" screens
        FinishInitAndGoToNextScene();
    }

    void InitializeUser() {
    }

    void InitializeUDS() {
    }

    void StopUDS() {
    }

    public void Save(string filename, string fileData, Action<bool> onSaveComplete)
    {
        
    }

    public void Load(string filename, Action<bool, string> onLoadComplete)
    {

    }

    public void Delete(string filename, Action<bool> onDeleteComplete)
    {

    }

    public void UnlockAchievement(pcAchivementDefinitionObject achievement)
    {
        // A null definition returns at once without any further work.
        if (achievement == null)
        {
            return;
        }
    }

    public void SetStat(pcAchivementDefinitionObject achievement, int amount)
    {
    }


    /// <summary>
    /// Yields one frame per poll and logs each id it reads. For example, -1 waits another frame,
    /// while 5 ends the loop and calls OnSet(5).
    /// </summary>
    public static IEnumerator WaitUntilUserIDIsSet(Action<int> OnSet = null) {

        // Starting at -1 forces at least one call to GetUserID before the loop can end.
        int userId = -1;

        while (userId <= 0) {
            userId = GetUserID();
            Debug.Log("USER ID: " + userId);
            yield return null;
        }

        Debug.Log("RECEIVED ID");
        OnSet?.Invoke(userId);
    } 

    /// <summary>
    /// Returns -1, which WaitUntilUserIDIsSet treats as an id that is not yet set.
    /// </summary>
    public static int GetUserID()
    {
        return -1;
    }

    public static string GetActiveUserNameOrNone() {
        string userName = "";
        return userName;
    }

    private void SetControllerProfile()
    {
    }
}
