/*
 * Checks the range a returning user opens on day 4: game mode 0, the day label, the locker locks
 * and the per-group counts.
 */
using UnityEngine;
using Xunit;

namespace RangeTests {

	public class LaunchTests : Fresh {

		[Fact]
		public void StartOpensTheRangeWithTheLockersOfTheDay () {
			Saver.Set("LaunchedBefore", true);
			Saver.Set("Days", 4);
			Start("wait 1");
			Assert.Equal(0, Menus.GameMode);
			Assert.Equal("Day  4", TheGame.DayText.text);
			// Locker i stays locked while i is at least Days, here lockers 4 and up.
			for (int i = 0; i < Guns.AllGuns.Length; i++)
				Assert.Equal(i > 3, TheGame.Lockers[i].transform.Find("Door/Lock").gameObject.activeSelf);
			Assert.Equal("Pocket Pistols:  4/5", TheGame.TypePocketPistolText.text);
			Assert.Equal("Handguns:  0/7", TheGame.TypeHandgunsText.text);
			Assert.Equal("Specials:  0/2", TheGame.TypeSpecialsText.text);
		}
	}
}
