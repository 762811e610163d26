using System;
using System.Collections.Generic;
using UnityEngine;

namespace K
{

	// Need this cause it's not always nice you need to construct this as the inspector can do that for you :)
	// https://forum.unity.com/threads/making-a-generic-dictionary-show-up-in-the-inspector.1177535/
	// Remember, only serializes exactly what is available as inspector fields, not the actual dictionary :)

	[Serializable]
	public abstract class CKeyValuePair<TKey, TValue>
		where TKey : IEquatable<TKey>
	{
		[SerializeField]
		private TKey _key;

		[SerializeField]
		private TValue _value;

		// https://answers.unity.com/questions/1599728/what-is-the-difference-beween-get-set-and-gettersse.html
		// So we'd basically just want to turn this into = set and get, to ensure it isn't too weird,
		// and we are not sure if implicit casting is going to translate fine
		// https://stackoverflow.com/questions/37763607/duplicate-property-names-in-an-c-sharp-interface
		public TKey Key
		{
			get { return _key; }
			set { _key = value; }
		}

		public TValue Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public CKeyValuePair() { }

		public CKeyValuePair(TKey key, TValue value)
		{
			Key = key;
			Value = value;
		}

		/// <summary>
		/// Returns a snapshot of the current key and value; later changes to this object do not
		/// affect it.
		/// </summary>
		public System.Collections.Generic.KeyValuePair<TKey, TValue> AsKeyValuePair()
		{
			return new System.Collections.Generic.KeyValuePair<TKey, TValue>(this.Key, this.Value);
		}
	}

}
