/*
 * Drives the store through its shown prices, a refused unpaid purchase, an empty restore, the day
 * packs, the pro pack and the rewarded video that shortens the wait for the next check-in.
 * UnityPurchasing.AllowOnePurchase lets the next purchase succeed, so it is called before each
 * buy.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace RangeTests {

	public class StoreTests : Fresh {

		[Fact]
		public void StoreShowsPricesRefusesUnpaidAndAddsWhatIsBought () {
			AfterTutorial();
			Do("tap Warp");
			Assert.Equal("$0.99", Text("StorePrice0"));
			Assert.Equal("$14.99", Text("StorePricePro"));
			Do("tap StoreOverlay2");
			Assert.Equal("Purchase failed", Text("PopupTitle"));
			Assert.Equal("Day  1", TheGame.DayText.text);
			Do("tap PopupOK", "tap StoreRestore");
			Assert.Equal("There is no purchase to restore.", Text("PopupMessage"));
			Do("tap PopupOK");

			int Days = 1;
			// Each entry is the overlay index, a colon and the days granted, so starting from 1
			// the days go to 6, 81 and 331, and the pro pack then adds 365.
			foreach (var Pack in new[] { "0:5", "1:75", "2:250" }) {
				UnityPurchasing.AllowOnePurchase();
				Do("tap StoreOverlay" + Pack[0], "tap PopupOK");
				Days += int.Parse(Pack.Substring(2));
				Assert.Equal("Day  " + Days, TheGame.DayText.text);
			}
			UnityPurchasing.AllowOnePurchase();
			Do("tap StoreProPack");
			Assert.Equal("Day  " + (Days + 365), TheGame.DayText.text);
			Assert.Equal("10", TheGame.FriendText.text);
			Assert.Equal(10, Saver.GetInt("Shares"));
			Assert.Equal(new Color(1, 1, 0), TheGame.GunsStationary[0].GetComponent<Renderer>().sharedMaterial.color);
			Assert.Equal("Specials:  2/2", TheGame.TypeSpecialsText.text);
			Assert.Equal(0.2f, TheGame.StoreProPack.color.a);
			Assert.False(TheGame.StorePricePro.enabled);
		}

		/// <summary>
		/// Reads a countdown text in hours, minutes and seconds as whole seconds.
		/// </summary>
		static int Remaining (string Countdown) { return (int)TimeSpan.Parse(Countdown).TotalSeconds; }

		[Fact]
		public void RewardedVideoBringsTheNextCheckInTwoHoursSooner () {
			Saver.Set("LaunchedBefore", true);
			Saver.Set("Days", 1);
			Saver.Set("LastCheckIn", DateTime.Now.AddDays(-2).ToString());
			Start("wait 11", "tap Days", "wait 60");
			Saver.Set("LastCheckIn", DateTime.Now.AddSeconds(-60).ToString());
			Do("tap Warp");
			Assert.Equal(1, TheGame.StoreVideo.color.a);
			Do("tap StoreVideo", "wait 1");
			// A day is 86400 seconds, 60 of them have passed since the check-in and the video
			// takes 7200 off, which leaves about 79140.
			Assert.InRange(Remaining(TheGame.DayCountdownText.text), 79130, 79145);
			Assert.Equal(0.2f, TheGame.StoreVideo.color.a, 2);
			Do("wait 2");
			Assert.Equal(1, TheGame.StoreVideo.color.a);

			// Eleven more videos: the server too holds the check-in a day back
			for (int i = 0; i < 11; i++) Do("tap StoreVideo", "wait 3");
			// Opening Days again after the twelve videos shows day 3.
			Do("tap StoreBack", "wait 1", "tap Days", "wait 2");
			Assert.Equal("Day  3", TheGame.DayText.text);
		}
	}
}
