/*
 * Stores one record per quest, holding its ID, level, final state and points-awarded flag. pcQuest
 * writes records through SetQuestStatus and reads them through GetQuestData. Lookups are linear
 * scans: quest IDs must match exactly, while level IDs are compared case-insensitively through
 * ToLower. Instance finds the scene object on first use and caches it.
 */
using System;
using System.Collections.Generic;
using PC;
using UnityEngine;

public class pcQuestPersistentData : MonoBehaviour
{
	[Serializable]
	public class CQuestData
	{
		public string _QuestID;

		public string _LevelID;

		public pcQuest.EState _State;

		public bool _HasAwardedQuestPoints;
	}

	public List<CQuestData> _Quests = new List<CQuestData>();

	protected static pcQuestPersistentData sInstance;

	public int GetCompletedSuccessQuestCountForLevel(string inLevelID)
	{
		int completedCount = 0;
		inLevelID = inLevelID.ToLower();
		for (int i = 0; i < _Quests.Count; i++)
		{
			CQuestData questData = _Quests[i];
			if (questData._LevelID.ToLower() == inLevelID && questData._State == pcQuest.EState.CompletedSuccess)
			{
				completedCount++;
			}
		}
		return completedCount;
	}

	public void SetQuestStatus(string inID, pcQuest.EState inState, bool inHasEverAwardedCrowputation, string inLevelID)
	{
		CQuestData questData = null;
		for (int i = 0; i < _Quests.Count; i++)
		{
			if (_Quests[i]._QuestID == inID)
			{
				questData = _Quests[i];
				break;
			}
		}
		// A new record takes the level and points flag. An existing record only has its state
		// overwritten, so those two keep their first values.
		if (questData == null)
		{
			questData = new CQuestData();
			questData._QuestID = inID;
			questData._LevelID = inLevelID;
			questData._HasAwardedQuestPoints = inHasEverAwardedCrowputation;
			_Quests.Add(questData);
		}
		questData._State = inState;
	}

	public CQuestData GetQuestData(string inID)
	{
		for (int i = 0; i < _Quests.Count; i++)
		{
			if (_Quests[i]._QuestID == inID)
			{
				return _Quests[i];
			}
		}
		return null;
	}

	public void DeleteQuestDataForLevel(string inLevelID)
	{
		Debug.Log("Deleting persistent Quest Data for " + inLevelID);
		inLevelID = inLevelID.ToLower();
		// Iterating backwards keeps RemoveAt from shifting unvisited entries and skipping them.
		for (int i = _Quests.Count - 1; i >= 0; i--)
		{
			if (_Quests[i]._LevelID.ToLower() == inLevelID)
			{
				_Quests.RemoveAt(i);
			}
		}
	}

	public void MsgResetAllProgress()
	{
		Debug.Log("pcPersistentData - Quests - Resetting ALL progress...");
		_Quests.Clear();
	}

	/// <summary>
	/// HasInstance checks only the cache and never searches the scene, unlike Instance.
	/// </summary>
	public static bool HasInstance => sInstance != null;

	public static pcQuestPersistentData Instance
	{
		get
		{
			if (sInstance == null)
			{
				// The scene is searched only while the cache is null, and the result can still be
				// null.
				sInstance = UnityEngine.Object.FindObjectOfType<pcQuestPersistentData>();
			}
			return sInstance;
		}
	}
}
