/*
 * Runs free shooting from the disclaimer through firing, reloading, pausing and quitting. It also
 * checks that practice is refused without a gun and that the drawn shooting environment is used
 * when no camera exists.
 */
using UnityEngine;
using Xunit;

namespace RangeTests {

	public class PracticeTests : Fresh {

		[Fact]
		public void FreeShootingFiresReloadsPausesAndQuits () {
			AfterTutorial();
			Do("tap Free", "wait 2");
			Assert.Equal(-2, Menus.GameMode);
			Assert.Equal("Warning", Text("PopupTitle"));
			Do("tap Popup1", "tap");
			Assert.True(Saver.GetBoolean("Disclaimer"));
			Assert.True(Shown("Pause") && Shown("Crosshair") && Shown("Reload"));
			Assert.Equal("5/6", Text("GunsAmmo"));
			Assert.Equal(1, Saver.GetInt("ShotsFired"));
			Assert.Matches(@"^[\d.]+(,-?[\d.]+){3}$", Menus.MatchAction);
			Do("tap Reload", "wait 2");
			Assert.Equal("6/6", Text("GunsAmmo"));
			Do("tap", "tap", "tap", "tap", "tap", "tap");
			Assert.Equal("Reloading", Text("GunsAmmo"));
			// The shot before the reload and these six make seven records when split by double
			// commas.
			Assert.Equal(7, Menus.MatchAction.Split(",,").Length);
			Do("wait 2");
			Assert.Equal("6/6", Text("GunsAmmo"));

			// The tap made while paused spends no ammo, and only the one after resuming with
			// PopupTwo2 does.
			Do("tap Pause", "tap", "tap PopupTwo2", "tap");
			Assert.Equal("5/6", Text("GunsAmmo"));
			Do("tap Pause", "tap PopupTwo1", "wait 2");
			Assert.Equal(0, Menus.GameMode);
			Assert.False(Shown("Pause"));
			// Leaving practice restarts the day countdown from 23:59.
			Assert.StartsWith("23:59", TheGame.DayCountdownText.text);
		}

		[Fact]
		public void NoGunNoPracticeAndNoCameraTheEnvironment () {
			WebCamTexture.devices = new WebCamDevice[0];
			Saver.Set("LaunchedBefore", true);
			Saver.Set("Disclaimer", true);
			Start("wait 11", "tap Free");
			Assert.Equal("No gun", Text("PopupTitle"));
			Guns.Equip(0);
			Do("tap PopupOK", "tap Free", "wait 1");
			Assert.True(TheGame.ShootingEnvironment.activeSelf);
			Assert.Equal(60, ((Camera)TheGame.GetComponent(typeof(Camera))).fieldOfView);
			Assert.False(Shown("PopupTitle"));
		}
	}
}
