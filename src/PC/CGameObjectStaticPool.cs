using System.Collections.Generic;
using UnityEngine;

namespace PC
{
	/// <summary>
	/// A fixed number of clones of a prefab, kept inactive under a host object. SpawnInactive hands out a free
	/// clone, still inactive and out of the host (so it stays where it is put when the host moves), for the
	/// caller to place and activate; ReturnToPoolAndDeactivate takes it back under the host.
	/// Each clone gets MsgObjectPoolInitialized(pool) when made and MsgObjectPoolReturn(prefab) when returned.
	/// </summary>
	public class CGameObjectStaticPool : MonoBehaviour
	{
		public enum EFullBehvior
		{
			ReUseSpawned,	// hand out the oldest spawned clone again
			ReturnNull		// hand out nothing
		}

		public GameObject _Prefab;
		public EFullBehvior _FullBehavior = EFullBehvior.ReUseSpawned;

		private GameObject[] _Clones;
		private readonly List<GameObject> _Spawned = new List<GameObject>();

		/// <summary>
		/// useFixedArrays: the clones live in one array of inCount slots. prespawnObjects: make them all now,
		/// else each is made the first time it is needed.
		/// </summary>
		public static CGameObjectStaticPool AddPoolToGameObject(GameObject inHost, GameObject inPrefab, int inCount, bool useFixedArrays, bool prespawnObjects, EFullBehvior inFullBehavior)
		{
			CGameObjectStaticPool lPool = inHost.AddComponent<CGameObjectStaticPool>();
			lPool._Prefab = inPrefab;
			lPool._FullBehavior = inFullBehavior;
			lPool._Clones = new GameObject[inCount];
			if (prespawnObjects)
			{
				for (int i = 0; i < inCount; i++)
					lPool.MakeClone(i);
			}
			return lPool;
		}

		public GameObject SpawnInactive()
		{
			_Spawned.RemoveAll(go => go == null);

			for (int i = 0; i < _Clones.Length; i++)
			{
				if (_Clones[i] == null)
					MakeClone(i);
				if (!_Spawned.Contains(_Clones[i]))
				{
					_Spawned.Add(_Clones[i]);
					_Clones[i].transform.SetParent(null, true);
					return _Clones[i];
				}
			}

			if (_FullBehavior != EFullBehvior.ReUseSpawned || _Spawned.Count == 0)
				return null;

			GameObject lOldest = _Spawned[0];
			ReturnToPoolAndDeactivate(lOldest);
			_Spawned.Add(lOldest);
			lOldest.transform.SetParent(null, true);
			return lOldest;
		}

		public GameObject SpawnInactive(Vector3 inPos, Quaternion inRot)
		{
			GameObject lObj = SpawnInactive();
			if (lObj != null)
				lObj.transform.SetPositionAndRotation(inPos, inRot);
			return lObj;
		}

		public void ReturnToPoolAndDeactivate(GameObject inObj)
		{
			if (!_Spawned.Remove(inObj))
				return;

			inObj.SendMessage("MsgObjectPoolReturn", _Prefab, SendMessageOptions.DontRequireReceiver);
			inObj.SetActive(false);
			if (inObj.transform.parent != transform)
				inObj.transform.SetParent(transform, false);
		}

		private void MakeClone(int inIndex)
		{
			GameObject lClone = Instantiate(_Prefab, transform);
			lClone.name = _Prefab.name + "_" + inIndex;
			lClone.SendMessage("MsgObjectPoolInitialized", this, SendMessageOptions.DontRequireReceiver);
			lClone.SetActive(false);
			_Clones[inIndex] = lClone;
		}
	}
}
