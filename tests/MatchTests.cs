/*
 * Drives whole matches through the shared harness. Begin skips the first-launch and disclaimer
 * prompts, arms gun 0 and taps Multi twice: the first tap stores the system user name as the
 * player name and the second starts a simulated match. Finish skips play altogether. It resets the
 * game, sets both scores and the make and miss counts, then runs the game-over coroutine, so each
 * call judges and rewards one fresh result.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace RangeTests {

	public class MatchTests : Fresh {

		void Begin () {
			Saver.Set("LaunchedBefore", true);
			Saver.Set("Disclaimer", true);
			Start("wait 11");
			TheGame.SwapGun(0);
			Do("tap Multi");
			Assert.Equal(Environment.UserName, Saver.Get("PlayerName"));
			Do("tap Multi");
		}

		[Fact]
		public void SimulatedMatchPlaysToItsGameOver () {
			// On a device whose locale writes decimals with a comma
			var Comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			Comma.NumberFormat.NumberDecimalSeparator = ",";
			Comma.NumberFormat.NumberGroupSeparator = ".";
			CultureInfo.CurrentCulture = Comma;
			Begin();
			Assert.Equal(-1, Menus.GameMode);
			Assert.True(Menus.IsSim);
			Assert.Equal("Deadeye", Text("NameFontOpp"));
			Assert.True(Shown("Countdown3"));
			// Under the comma culture the timer must still read with a dot, so this text does not
			// follow the current culture.
			Assert.Equal("40.00", Text("TimerFont"));
			Do("wait 4", "turn 1", "tap");
			Assert.Equal("1", Text("ScoreFontYou"));
			Assert.Equal("+1", Text("PointFont1"));
			// One shot leaves a four-field comma list in MatchAction.
			Assert.Equal(4, Menus.MatchAction.Split(',').Length);
			Do("wait 40");
			Assert.True(Shown("GameOverNames"));
			Assert.NotEqual("0", Text("ScoreFontOpp"));
			Assert.Equal("Deadeye\n" + Menus.PlayerName, Text("GameOverNames"));
			Assert.Equal(1, Saver.GetInt("gamesPlayed"));
			Assert.Contains(Menus.PlayerName + "\n7\n0,,,0\n", Server.Reports[Server.Reports.Count - 1]);
			Do("tap GameOverRematch", "wait 1");
			Assert.True(Menus.IsRematch);
			Assert.Equal("Deadeye", Text("NameFontOpp"));
			Do("wait 45", "tap GameOverQuit");
			Assert.Equal(0, Menus.GameMode);
		}

		void Finish (int You, int Opp, int Makes, int Misses) {
			TheGame.ResetVariables();
			TheGame.YouScore(You);
			TheGame.OpponentScore(Opp.ToString());
			Game.Makes = Makes;
			Game.Misses = Misses;
			TheGame.StartCoroutine(TheGame.GameOver());
		}

		[Fact]
		public void GameOverJudgesAndRewards () {
			Begin();
			Saver.Set("Friends", 4);
			// Five to three with three makes and one miss: the middle value 75 matches 3 makes in
			// 4 shots, as 25 does for 1 in 4 and 0 for no shots further down, and sharing then
			// doubles all three values.
			Finish(5, 3, 3, 1);
			Assert.True(Shown("GameOverVictoryText"));
			Assert.Equal("11\n75\n400\n", Text("GameOverStatValues"));
			Assert.Equal(1, Saver.GetInt("totalWins"));
			Assert.Equal(10, App.Achievements[1].Progress);
			Do("tap GameOverShareFacebook");
			Assert.Equal("22\n150\n800\n", Text("GameOverStatValues"));
			Assert.Equal(1, Saver.GetInt("Shares"));
			Assert.Contains("Nothing shown", Do("tap GameOverShareTwitter"));

			Finish(2, 2, 0, 0);
			Assert.True(Shown("GameOverDrawText"));
			Assert.False(Shown("GameOverVictoryText"));
			Assert.Equal("4\n0\n400\n", Text("GameOverStatValues"));
			Assert.Equal(1, Saver.GetInt("totalWins"));

			Menus.OpponentFriends = 6;
			Finish(1, 4, 1, 3);
			Assert.True(Shown("GameOverDefeatText"));
			Assert.Equal("2\n25\n0\n", Text("GameOverStatValues"));

			Menus.IsRematch = true;
			Finish(3, 1, 1, 0);
			Assert.Equal(1, Saver.GetInt("RematchWins"));
			Assert.Equal(50, App.Achievements[4].Progress);
		}
	}
}
