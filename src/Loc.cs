using System.Collections.Generic;
using UnityEngine;

public static class Loc {

	static Dictionary<string, string> Texts;

	// The English text of a key; a key with no entry is its own text
	public static string L (string Key) {
		if (Texts == null) {
			Texts = new Dictionary<string, string>();
			foreach (var Line in ((TextAsset)Resources.Load("English")).text.Split('\n')) {
				int At = Line.IndexOf('=');
				if (At > 0) Texts[Line.Substring(0, At)] = Line.Substring(At + 1).TrimEnd('\r');
			}
		}
		string Text;
		return Texts.TryGetValue(Key, out Text) ? Text : Key;
	}
}
