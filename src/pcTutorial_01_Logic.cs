/*
 * Runs the first tutorial as a chain of timed stages. Awake hides the vacuum and control hints and
 * turns off player movement; Start hides the stage objects, marks the tutorial and level as
 * beaten, and schedules a camera switch, after which the initial cutscene turns on movement and a
 * movement target. Reaching the target leads to a broom cutscene. Update then waits for enough
 * trash to be swept into a collider, which opens the vacuum stage, and then for the trash system
 * to report fully cleaned, which starts the end cutscene that ends the level. Stages are linked by
 * Invoke with method names as strings.
 */
using Cinemachine;
using PC.CleaningUp;
using UnityEngine;

public class pcTutorial_01_Logic : MonoBehaviour
{
	public CinemachineVirtualCamera _StartCamera;
	public float _CameraSwitchDelay = 1.0f;
	public PC.CAudioClipList _CameraSwitchSFX;
	public float _CameraSwitchSFXDelay = 0.5f;

	[Header("Initial Cutscene")]
	public pcCutscene _InitialCutscene;
	public float _InitialCutsceneDelay = 2.0f;

	[Header("Control Mode Prompt")]
	public bool _ShowControlModePicker = true;
	
	pcTutorial_01_ControlModePicker _ControlModePicker;

	[Header("Movement")]
	public Collider _Movement_Target;
	public GameObject _Controls_Move;

	[Header("Broom")]
	public GameObject _TrashSpawner;
	public pcCutscene _BroomCutscene;
	public int _Broom_Target_NeededTrashCount = 10;
	public CCollisionTracker _Broom_Target_CollisionTracker;
	public GameObject _Controls_UseBroom;
	public float _CutsceneDelay = 1.0f;

	[Header("Vacuum")]
	public pcCutscene _VacuumCutscene;
	public GameObject _CollectionBin;
	bool _HasCollectedAllTrash = false;
	public GameObject _Controls_UseVacuum;

	[Header("Ending")]
	public pcCutscene _EndCutscene;


	[Header("Juice")]
	public PC.CAudioClipList _TaskCompletedSFX;

	pcPlayer_MoverBase _PlayerMover;
	pcPlayer_ToolManager _PlayerToolManager;
	pcPlayer_Tool_Vacuum _PlayerVacuum;
	void Awake()
	{
		_PlayerMover = FindObjectOfType<pcPlayer_MoverBase>();
		_PlayerToolManager = FindObjectOfType<pcPlayer_ToolManager>();
		_PlayerVacuum = FindObjectOfType<pcPlayer_Tool_Vacuum>();
		_PlayerVacuum.gameObject.SetActive(false);

		_Controls_Move.SetActive(false);
		_Controls_UseBroom.SetActive(false);
		_Controls_UseVacuum.SetActive(false);

		// High priority keeps this virtual camera live until SwitchCameras lowers it to 0.
		_StartCamera.Priority = 1000;
		// Movement stays off until the initial cutscene starts.
		_PlayerMover.enabled = false;
		_ControlModePicker = FindObjectOfType<pcTutorial_01_ControlModePicker>();
	}

	void Start()
	{
		_TrashSpawner.gameObject.SetActive(false);
		_Movement_Target.gameObject.SetActive(false);
		_Broom_Target_CollisionTracker.gameObject.SetActive(false);
		_CollectionBin.gameObject.SetActive(false);

		Invoke("SwitchCameras", _CameraSwitchDelay);

		// Set here as well as in OnEndCutsceneEnd, so it is already true before any stage is
		// finished.
		pcPersistentData.Instance._HasCompletedTutorial = true;
		pcLevelLogic_CU.InstanceCU.MarkLevelBeaten();
	}

	void SwitchCameras()
	{
		_StartCamera.Priority = 0;
		// Both delays count from the switch: with defaults the sound plays 1.5 s and the cutscene
		// 3 s after Start.
		Invoke("PlayCameraSwitchSFX", _CameraSwitchSFXDelay);
		Invoke("PlayInitialCutscene", _InitialCutsceneDelay);
	}

	void PlayCameraSwitchSFX()
	{
		_CameraSwitchSFX.Play();
	}

	void PlayInitialCutscene()
	{
		_InitialCutscene.CutsceneStart();
		_Movement_Target.gameObject.SetActive(true);
		// The trigger callback component is added at runtime so entries into the target reach
		// OnMovementTargetEnter.
		_Movement_Target.gameObject.AddComponent<CTriggerCallbacks>()._OnTriggerEnter.AddListener((Collider c) => { OnMovementTargetEnter(c); });

		_Controls_Move.SetActive(true);
		_PlayerMover.enabled = true;

		// Without a picker, or with the prompt turned off, movement simply stays on through the
		// cutscene.
		if (_ShowControlModePicker && _ControlModePicker)
		{
			_InitialCutscene._OnEndEvent.AddListener(InitialCutsceneDone);
		}
	}

	void InitialCutsceneDone(pcCutscene inC)
	{
		// Removed at once so the handler runs only once.
		_InitialCutscene._OnEndEvent.RemoveListener(InitialCutsceneDone);

		_PlayerMover.enabled = false;
		Invoke("ShowControlModePicker", 1.0f);
	}

	void ShowControlModePicker()
	{
		_ControlModePicker.Show();
		_ControlModePicker._OnModePicked.AddListener(() => {
			// Movement comes back half a second after a mode is picked.
			Invoke("ShowControlModePicker_End", 0.5f);
		});
	}

	void ShowControlModePicker_End()
	{
		_PlayerMover.enabled = true;
	}

	public void Update()
	{
		if (_ControlModePicker)
		{
			var controlModePickerIsShowing = _ControlModePicker.IsShowing;
		}

		// Checking activeSelf limits this to the broom stage; turning the tracker off right away
		// makes it fire once. With the default of 10, the tenth tracked object moves on.
		if (_Broom_Target_CollisionTracker.gameObject.activeSelf
			&& _Broom_Target_CollisionTracker._CollidingObjects.Count >= _Broom_Target_NeededTrashCount)
		{
			_Broom_Target_CollisionTracker.gameObject.SetActive(false);
			OnBroomTrashSweptIntoTarget();
		}

		// Checked only once the bin is shown, and _HasCollectedAllTrash makes it fire once.
		if (_CollectionBin.activeSelf && !_HasCollectedAllTrash)
		{
			if (pcTrashSystem.Instance && pcTrashSystem.Instance.IsCleanedFully)
			{
				_HasCollectedAllTrash = true;
				OnAllTrashCollected();
			}
		}

	}

	public void OnMovementTargetEnter(Collider inC)
	{
		// Ignores colliders whose objects are already inactive.
		if (!inC.gameObject.activeSelf)
		{
			return;
		}

		if (inC.gameObject.CompareTag("Player"))
		{
			_TaskCompletedSFX.Play();
			_Movement_Target.gameObject.SetActive(false);

			Invoke("AdvanceToBroom", _CutsceneDelay);
		}
	}

	private void AdvanceToBroom()
	{
		_BroomCutscene._OnEndEvent.AddListener(OnBroomCutsceneEnd);
		_BroomCutscene.CutsceneStart();
		_Controls_Move.SetActive(false);
		_Controls_UseBroom.SetActive(true);
	}

	public void OnBroomCutsceneEnd(pcCutscene inCS)
	{
		_TrashSpawner.gameObject.SetActive(true);
		_Broom_Target_CollisionTracker.gameObject.SetActive(true);
	}

	public void OnBroomTrashSweptIntoTarget()
	{
		_TaskCompletedSFX.Play();
		Invoke("AdvanceToTrash", _CutsceneDelay);
	}

	void AdvanceToTrash()
	{
		_CollectionBin.gameObject.SetActive(true);
		_PlayerVacuum.gameObject.SetActive(true);
		// Called after the vacuum object is made active again, so the refresh sees it active.
		_PlayerToolManager.RefreshTools();
		_VacuumCutscene.CutsceneStart();

		_Controls_UseBroom.SetActive(false);
		_Controls_UseVacuum.SetActive(true);
	}

	public void OnAllTrashCollected()
	{
		_TaskCompletedSFX.Play();
		Invoke("AdvanceToEnd", _CutsceneDelay);
	}

	void AdvanceToEnd()
	{
		_EndCutscene._OnEndEvent.AddListener(OnEndCutsceneEnd);
		_EndCutscene.CutsceneStart();

		// Disabling stops Update, so the stage checks no longer run during the end cutscene.
		this.enabled = false;
		_Controls_UseVacuum.SetActive(false);
	}


	public void OnEndCutsceneEnd(pcCutscene inCS)
	{
		pcPersistentData.Instance._HasCompletedTutorial = true;

		pcLevelLogic_CU.InstanceCU.MarkLevelBeaten();
		pcLevelLogic_CU.InstanceCU.TriggerLevelEnd(false);
	}
}
