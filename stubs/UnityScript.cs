// Stand-in for UnityScript.Lang.Array: only what src/ calls.
using System.Collections.Generic;

namespace UnityScript.Lang {

	public class Array {
		List<object> Items;
		public Array (params object[] items) { Items = new List<object>(items); }
		public object this[int index] { get { return Items[index]; } }
	}
}
