/*
 * Checks menu flows after the tutorial: the vibration choice made in Settings and whether firing
 * then prints a vibrate call, the friends, user, achievements and more screens, unlocking a locker
 * through shares, and level-ups driven by experience and achievements.
 */
using UnityEngine;
using Xunit;

namespace RangeTests {

	public class MenuTests : Fresh {

		[Fact]
		public void VibrationIsKeptAndShakesEachShot () {
			AfterTutorial();
			Do("tap Settings");
			Assert.Equal("Vibrate when you fire?", Text("PopupMessage"));
			Do("tap PopupTwo1");
			Assert.True(Saver.GetBoolean("Vibration"));
			Do("tap Free", "wait 2", "tap Popup1");
			Assert.Contains("Vibrate", Printed("tap"));
			// Pause then PopupTwo1 leaves the range, and answering PopupTwo2 in Settings turns
			// vibration off, so later shots print no vibrate call.
			Do("tap Pause", "tap PopupTwo1", "wait 1", "tap Settings", "tap PopupTwo2", "tap Free", "wait 2");
			Assert.DoesNotContain("Vibrate", Printed("tap"));
		}

		[Fact]
		public void FriendUserAndMoreMenusOpenAndClose () {
			AfterTutorial();
			Do("tap Friends");
			Assert.Equal(Saver.Get("code"), Text("FriendMyBoxCode"));
			Do("tap FriendBack", "tap User");
			Assert.Contains("Leaderboard friends: 0", Printed("tap UserLeaderboards"));
			Do("tap UserAchievements");
			Assert.False(Shown("UserLeaderboards"));
			Assert.Equal("COMPLETION: 0%", Text("AchievementsCompletion"));
			Assert.Equal("POCKET FULL", Text("Achievements10Name"));
			Assert.Equal("20%\nUnlock every pocket\npistol", Text("Achievements10Description"));
			Assert.Equal("AchievementsBlank@2x", ((GUITexture)Game.Menu.Get("Achievements10")).texture.name);
			Do("tap AchievementsBack", "tap More");
			Assert.True(Shown("MoreText"));
			Do("tap MoreBack");
			Assert.False(Shown("MoreText"));
		}

		[Fact]
		public void TwoSharesUnlockTheSharesLocker () {
			Saver.Set("LaunchedBefore", true);
			Saver.Set("Days", 2);
			Start("wait 11");
			// Places the camera level with locker 1 before tapping it.
			TheGame.transform.position = new Vector3(TheGame.Lockers[1].transform.position.x, 0, 0);
			Do("tap 1");
			Assert.True(Shown("PopupShareTwitter"));
			Assert.Contains("OpenURL https://twitter.com/intent/tweet?text=I%20unlocked%20the%20Derringer", Printed("tap PopupShareTwitter"));
			Assert.Equal(1, Saver.GetInt("Shares"));
			// The share is counted at once, yet the specials counter moves only after
			// ShareCompleted, which also removes the lock on locker 12.
			Assert.Equal("Specials:  0/2", TheGame.TypeSpecialsText.text);
			TheGame.ShareCompleted();
			Assert.Equal("Specials:  1/2", TheGame.TypeSpecialsText.text);
			Assert.False(TheGame.Lockers[12].transform.Find("Door/Lock").gameObject.activeSelf);
		}

		[Fact]
		public void ExperienceRaisesTheLevel () {
			AfterTutorial();
			Assert.Equal(1, Game.Menu.Level());
			Game.Menu.AddExperience(950);
			// 950 experience at level 1 shows as 0.95 progress, and the achievement then lifts the
			// level to 2 and opens the level popup.
			Assert.Equal(0.95f, Game.Menu.Progress(), 3);
			Game.Menu.Achievement("futureStar", 100);
			Assert.Equal(2, Game.Menu.Level());
			Assert.Equal("You gained a level!", Text("PopupMessage"));
			Assert.Contains("Leaderboard level: 2", Printed("tap PopupOK", "tap User", "tap UserLeaderboards"));
			Game.Menu.Achievement("futureStar", 100);
			Assert.Equal(0.05f, Game.Menu.Progress(), 3);
		}
	}
}
