/*
 * Walks the player to lockers and taps them: locked ones explain what they need and lead to the
 * store or the friend screen, open ones hand over their gun, and whole groups unlock from days,
 * shares and friends.
 */
using UnityEngine;
using Xunit;

namespace RangeTests {

	public class LockerTests : Fresh {

		void Face (int Locker) { TheGame.transform.position = new Vector3(TheGame.Lockers[Locker].transform.position.x, 0, 0); }

		[Fact]
		public void LockersShowOpenAndHandOverTheirGuns () {
			Saver.Set("LaunchedBefore", true);
			Saver.Set("Days", 3);
			Start("wait 11", "swipe -2000 0", "wait 2", "swipe -2000 0", "wait 8");
			Assert.Equal(43.5f, TheGame.transform.position.x);
			Face(3);
			Do("wait 1");
			// On day 3, locker 3 is still locked, so its label shows the day that opens it instead
			// of a gun name.
			Assert.Equal("Day 4", TheGame.GunName.text);
			Assert.Equal("Ammo: 5\nACCURACY: 62%", TheGame.GunStats.text);
			Do("tap 3");
			Assert.Equal("Time required", Text("PopupTitle"));
			Assert.Contains("day 4", Text("PopupMessage"));
			Do("tap PopupTwo1");
			Assert.True(Shown("StoreBack"));
			Do("tap StoreBack");
			Face(12);
			// Locker 12 needs shares and locker 13 needs friends; only the friends popup leads on
			// to the box-code screen.
			Do("wait 1", "tap 12");
			Assert.Equal("Not enough shares", Text("PopupTitle"));
			Do("tap PopupOK");
			Face(13);
			Do("wait 1", "tap 13", "tap PopupTwo1");
			Assert.True(Shown("FriendMyBoxCode"));
			Do("tap FriendBack");

			Face(1);
			Do("wait 1", "tap 1", "wait 1");
			Assert.Equal("Derringer", TheGame.GunName.text);
			// The first tap on an open locker swings its door past 80 degrees and announces the
			// gun; the second tap equips it.
			Assert.True(TheGame.Lockers[1].transform.Find("Door").localEulerAngles.y > 80);
			Assert.Equal("Congratulations", Text("PopupTitle"));
			Assert.Contains("Derringer", Text("PopupMessage"));
			Assert.True(Shown("PopupShareTwitter"));
			Do("tap PopupOK", "tap 1");
			Assert.Equal(1, Guns.CurrentGun);
			Assert.False(TheGame.GunsStationary[1].GetComponent<Renderer>().enabled);
			Assert.Same(Guns.AllGuns[1].Held, Guns.Weapon);
			// A sideways swipe moves the player, and the held weapon follows to the same x.
			Do("swipe 300 0");
			Assert.Equal(TheGame.transform.position.x, Guns.Weapon.transform.position.x);
		}

		[Fact]
		public void GroupsUnlockByDaysSharesAndFriends () {
			Saver.Set("LaunchedBefore", true);
			Saver.Set("Days", 365);
			Saver.Set("Shares", 1);
			Saver.Set("Friends", 2);
			Start("wait 11");
			Assert.Equal("Pocket Pistols:  5/5", TheGame.TypePocketPistolText.text);
			Assert.Equal("Rifles:  9/9", TheGame.TypeRiflesText.text);
			Assert.Equal("Heavy Rifles:  6/6", TheGame.TypeSuperRiflesText.text);
			Assert.Equal("Arms of God:  2/2", TheGame.TypeArmsOfGodText.text);
			Assert.Equal("Specials:  0/2", TheGame.TypeSpecialsText.text);
			// At 365 days every day-bound group is full, while Specials stay at 0 until a
			// completed share and then added friends each raise the count by one.
			TheGame.ShareCompleted();
			Assert.Equal("Specials:  1/2", TheGame.TypeSpecialsText.text);
			TheGame.AddedFriends(3);
			Assert.Equal("Specials:  2/2", TheGame.TypeSpecialsText.text);
			Assert.True(App.Achievements[16].LocalReported);

			Assert.Equal("You gained a level!", Text("PopupMessage"));
			Face(30);
			Do("tap PopupOK", "tap 30", "wait 1");
			Assert.True(TheGame.Lockers[30].transform.Find("Door2").localEulerAngles.y > 260);
		}
	}
}
