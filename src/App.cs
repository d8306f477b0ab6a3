/*
 * Achievements are read once from the Achievements text resource into a static array. Each one
 * keeps its progress and its reported flag in the saved settings, under a prefix plus its id.
 */
using System.Linq;
using UnityEngine;

public class AchievementClass {

	public string Id;
	public string Name;
	public string Description;
	public int Value;
	public bool GameCenterOnly;

	public virtual float Progress {
		get { return Saver.GetInt("Progress" + Id); }
		// Truncated to a whole number, so 42.9 is saved as 42.
		set { Saver.Set("Progress" + Id, (int)value); }
	}

	public virtual bool LocalReported {
		get { return Saver.GetBoolean("Reported" + Id); }
		set { Saver.Set("Reported" + Id, value); }
	}
}

public static class App {

	public static string EvbebexURL = "range";

	// One line an achievement: id|name|description|experience|Game Center only
	public static AchievementClass[] Achievements = ((TextAsset)Resources.Load("Achievements")).text.Trim().Split('\n')
		.Select(Line => Line.Trim().Split('|')).Select(Bits => new AchievementClass { Id = Bits[0], Name = Bits[1],
		Description = Bits[2], Value = int.Parse(Bits[3]), GameCenterOnly = Bits[4] == "1" }).ToArray();
}
