using System;
using System.Collections.Generic;
using UnityEngine;

namespace K
{
	[Serializable]
	public class CStrStrPair : CKeyValuePair<string, string>
	{
		public CStrStrPair() { }
		public CStrStrPair(string inKey, string inValue) : base(inKey, inValue) { }
	}

	/// <summary>
	/// A string to string map whose keys ignore case, kept as a list of pairs so the inspector and the
	/// serializer can hold it. Pairs keep the order they were added in.
	/// </summary>
	[Serializable]
	public class CIStrStrMap
	{
		[SerializeField]
		private List<CStrStrPair> _Pairs = new List<CStrStrPair>();

		public int Count
		{
			get { return _Pairs.Count; }
		}

		public IEnumerable<KeyValuePair<string, string>> KeyValuePairs
		{
			get
			{
				foreach (CStrStrPair p in _Pairs)
					yield return p.AsKeyValuePair();
			}
		}

		public string this[string inKey]
		{
			get
			{
				CStrStrPair lPair = Find(inKey);
				if (lPair == null)
					throw new KeyNotFoundException("CIStrStrMap: no key " + inKey);
				return lPair.Value;
			}
			set
			{
				CStrStrPair lPair = Find(inKey);
				if (lPair == null)
					_Pairs.Add(new CStrStrPair(inKey, value));
				else
					lPair.Value = value;
			}
		}

		public void Clear()
		{
			_Pairs.Clear();
		}

		public bool ContainsKey(string inKey)
		{
			return Find(inKey) != null;
		}

		public void Add(string inKey, string inValue)
		{
			if (ContainsKey(inKey))
				throw new ArgumentException("CIStrStrMap: key already added: " + inKey);
			_Pairs.Add(new CStrStrPair(inKey, inValue));
		}

		/// <summary>
		/// The first key that occurs twice, ignoring case (possible in serialized data), or null.
		/// </summary>
		public string FindFirstDuplicateKey()
		{
			HashSet<string> lSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (CStrStrPair p in _Pairs)
			{
				if (!lSeen.Add(p.Key))
					return p.Key;
			}
			return null;
		}

		private CStrStrPair Find(string inKey)
		{
			foreach (CStrStrPair p in _Pairs)
			{
				if (string.Equals(p.Key, inKey, StringComparison.OrdinalIgnoreCase))
					return p;
			}
			return null;
		}
	}
}
