/*
 * Wraps PlayerPrefs so every value is stored as a string: ints and bools as their ToString text,
 * read back by parsing. A missing or unreadable key gives 0, false, or a fixed early date.
 */
using System;
using UnityEngine;

public static class Saver {

	public static string Get (string Key) { return PlayerPrefs.GetString(Key); }
	public static void Set (string Key, string Value) { PlayerPrefs.SetString(Key, Value); }
	public static void Set (string Key, int Value) { Set(Key, Value.ToString()); }
	public static void Set (string Key, bool Value) { Set(Key, Value.ToString()); }

	public static int GetInt (string Key) {
		int Value;
		int.TryParse(Get(Key), out Value);
		return Value;
	}

	public static bool GetBoolean (string Key) { return Get(Key) == true.ToString(); }

	// A missing date is long ago
	public static DateTime GetDate (string Key) {
		DateTime Value;
		return DateTime.TryParse(Get(Key), out Value) ? Value : new DateTime(2000, 1, 1);
	}

	public static void Save () { PlayerPrefs.Save(); }
}
