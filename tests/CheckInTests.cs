/*
 * Drives the check-in flow through Player commands: the first launch's popup chain, a day granted
 * only after the server replies, a repeat check-in the server refuses, and what CheckinSuccess and
 * CheckinFailure do with the server's answers.
 */
using System;
using UnityEngine;
using Xunit;

namespace RangeTests {

	public class CheckInTests : Fresh {

		[Fact]
		public void FirstLaunchRunsTheIntroCheckInAndTutorial () {
			Start("wait 12");
			Assert.Equal("Welcome", Text("PopupTitle"));
			Assert.Equal("TAP TO CHECK IN", TheGame.DayCountdownText.text);
			Do("tap PopupOK", "tap Warp");
			Assert.False(Shown("StoreBack"));
			Do("tap Days", "wait 1");
			Assert.Equal("Day  1", TheGame.DayText.text);
			Assert.Equal("Moving", Text("PopupTitle"));
			Assert.StartsWith("23:59", TheGame.DayCountdownText.text);
			Do("tap PopupOK", "wait 7");
			Assert.Equal("Getting guns", Text("PopupTitle"));
			Do("tap PopupOK", "tap 0");
			Assert.Equal("Equipping", Text("PopupTitle"));
			Do("tap PopupOK", "tap 0");
			Assert.Equal("Your first gun", Text("PopupTitle"));
			Assert.Equal(0, Guns.CurrentGun);
		}

		[Fact]
		public void NextDayIsVerifiedByTheServer () {
			Saver.Set("LaunchedBefore", true);
			Saver.Set("Days", 1);
			// A check-in 25 hours old makes the tap a new day; VERIFYING shows until the WWW reply
			// is done, a second of game time after the request.
			Saver.Set("LastCheckIn", DateTime.Now.AddHours(-25).ToString());
			Start("wait 11", "tap Days");
			Assert.Equal("VERIFYING...", TheGame.DayCountdownText.text);
			Do("wait 1");
			Assert.Equal("Day  2", TheGame.DayText.text);
			Assert.True(App.Achievements[17].LocalReported);
			// Locker i opens once Days exceeds i, so Day 2 frees locker 1.
			Assert.False(TheGame.Lockers[1].transform.Find("Door/Lock").gameObject.activeSelf);
			Do("tap Days", "wait 2");
			Assert.Equal("Day  2", TheGame.DayText.text);

			// The server still holds today's check-in
			Saver.Set("LastCheckIn", DateTime.Now.AddHours(-25).ToString());
			TheGame.OnApplicationPause(false);
			Do("wait 1", "tap Days", "wait 2");
			// The rewound local date allows a new day, but the server's answer keeps Day 2.
			Assert.Equal("Too soon", Text("PopupTitle"));
			Assert.Equal("Day  2", TheGame.DayText.text);
		}

		[Fact]
		public void ServerAnswersReachThePlayer () {
			Start("wait 2");
			Assert.Equal(Saver.Get("code"), Text("FriendMyBoxCode"));
			// Per the asserts, an answer led by 3 sets the day from its second field, and one led
			// by 4 sets the box code and the friend count.
			TheGame.CheckinSuccess(new[] { "3", "9" });
			Assert.Equal("Day  9", TheGame.DayText.text);
			TheGame.CheckinSuccess(new[] { "4", "777", "5" });
			Assert.Equal("777", Text("FriendMyBoxCode"));
			Assert.Equal(5, Saver.GetInt("Friends"));
			Assert.False(TheGame.Lockers[13].transform.Find("Door/Lock").gameObject.activeSelf);
			TheGame.CheckinFailure();
			Assert.Equal("Error", Text("PopupTitle"));
			// A real HTTP request: error is set on a failing status or on any thrown failure.
			Assert.NotNull(new WWW(Settings.Server + "checkIn.php?tag=x&vcode=5").error);
		}
	}
}
