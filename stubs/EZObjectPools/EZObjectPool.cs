// Stand-in for EZ Object Pools: a pool of clones of a template; a clone is free while it is deactivated.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
	public class EZObjectPool : MonoBehaviour
	{
		public GameObject Template;
		public int PoolSize = 10;
		/// <summary>Grows by one clone when all are in use, instead of failing.</summary>
		public bool AutoResize;
		/// <summary>Makes all PoolSize clones (deactivated) on Start; otherwise they are made as they are first needed.</summary>
		public bool InstantiateOnStart = true;

		readonly List<GameObject> _Objects = new List<GameObject>();

		void Start()
		{
			if (!InstantiateOnStart) return;
			while (_Objects.Count < PoolSize)
			{
				GameObject o = Instantiate(Template);
				o.SetActive(false);
				_Objects.Add(o);
			}
		}

		/// <summary>Activates a free clone at the given pose. False (and null) when all are in use and the pool cannot grow.</summary>
		public bool TryGetNextObject(Vector3 inPosition, Quaternion inRotation, out GameObject outObj)
		{
			_Objects.RemoveAll(o => o == null);
			outObj = _Objects.Find(o => !o.activeSelf);
			if (outObj != null)
			{
				outObj.transform.SetPositionAndRotation(inPosition, inRotation);
				outObj.SetActive(true);
				return true;
			}
			if (_Objects.Count >= PoolSize && !AutoResize) return false;
			outObj = Instantiate(Template, inPosition, inRotation);
			outObj.SetActive(true);
			_Objects.Add(outObj);
			return true;
		}
	}
}
