using System;
using UnityEngine;
using Xunit;

namespace RangeTests {

	public class DeviceTests : Fresh {

		Color GunColor { get { return TheGame.GunsStationary[Guns.CurrentGun].GetComponent<Renderer>().sharedMaterial.color; } }

		[Fact]
		public void CameraFrameLightsTheHeldGun () {
			Saver.Set("GoldenRevolver", true);
			AfterTutorial();
			WebCamTexture.FrameColor = new Color(0.9f, 0.6f, 0.3f);
			TheGame.BeginGame(-2);
			Do("tap Popup1", "wait 2");
			Assert.True(TheGame.ThePlane.activeSelf);
			Assert.Equal(-375, TheGame.ThePlane.transform.localScale.y, 0);
			Assert.Equal(0.6f, GunColor.r, 2);
			Assert.Equal(0, GunColor.b);
			TheGame.SwapGun(1);
			WebCamTexture.FrameColor = new Color(0.2f, 0.2f, 0.2f);
			Do("wait 2");
			// After the swap, the new gun's tint equals the gray frame to two decimals.
			Assert.Equal(new Color(0.2f, 0.2f, 0.2f), new Color((float)Math.Round(GunColor.r, 2), (float)Math.Round(GunColor.g, 2), (float)Math.Round(GunColor.b, 2)));
			Guns.IsFlashing = true;
			Do("wait 0.1");
			Assert.Equal(new Color(0.8f, 0.78f, 0.71f), GunColor);
			Guns.IsFlashing = false;

			var Feed = (WebCamTexture)TheGame.ThePlane.GetComponent<Renderer>().sharedMaterial.mainTexture;
			// Losing focus stops the camera feed and regaining it plays it again, as isPlaying
			// shows.
			TheGame.OnApplicationFocus(false);
			Assert.False(Feed.isPlaying);
			TheGame.OnApplicationFocus(true);
			Assert.True(Feed.isPlaying);
		}

		[Fact]
		public void TheGyroscopeAimsInMatchesAndTiltsInTheRange () {
			Saver.Set("LaunchedBefore", true);
			Saver.Set("Days", 30);
			Start("wait 11", "turn 20");
			Assert.Equal(0, TheGame.transform.eulerAngles.y);
			Do("turn Days");
			Assert.Equal(0, TheGame.transform.eulerAngles.y);
			// Unity euler angles run from 0 to 360, so 350 to 355 is a tilt of 5 to 10 degrees
			// toward negative x.
			Assert.InRange(TheGame.transform.eulerAngles.x, 350, 355);
			TheGame.SwapGun(0);
			Do("tap Multi", "tap Multi", "wait 4", "turn 2");
			RaycastHit Hit;
			// The forward ray from the aimed camera must hit the target object named 2.
			Assert.True(Physics.Raycast(TheGame.transform.position, TheGame.transform.rotation * new Vector3(0, 0, 1), out Hit));
			Assert.Equal("2", Hit.collider.gameObject.name);
			Do("tap Popup1", "swipe 300 0");
			Assert.True(Gyro.Swiped.x != 0);
		}

		[Fact]
		public void PublicCallsDecodeAddTimeAndBeginGames () {
			Saver.Set("LaunchedBefore", true);
			Saver.Set("Days", 1);
			Saver.Set("LastCheckIn", DateTime.Now.ToString());
			Start("wait 11");
			PlayerPrefs.SetString("Coins", "7,1,0,0,1,28");
			Assert.Equal(7, TheGame.Decode("Coins"));
			PlayerPrefs.SetString("Coins", "7,1,0,0,1,29");
			Assert.Equal(0, TheGame.Decode("Coins"));

			TheGame.AddCurrency(3);
			Do("wait 1");
			// Three hours added to a check-in made just now leave just under 21 hours, so the
			// whole hours read 20.
			Assert.InRange((int)TimeSpan.Parse(TheGame.DayCountdownText.text).TotalHours, 20, 20);
			Assert.InRange((DateTime.Now - Saver.GetDate("LastCheckIn")).TotalHours, 2.99, 3.01);

			Saver.Set("LastCheckIn", DateTime.Now.AddHours(-5).ToString());
			TheGame.OnApplicationPause(false);
			Do("wait 1");
			// From a check-in 5 hours old, just under 19 hours remain, which truncates to 18.
			Assert.Equal(18, (int)TimeSpan.Parse(TheGame.DayCountdownText.text).TotalHours);

			TheGame.BeginGame(-2);
			Assert.Equal(-2, Menus.GameMode);
		}
	}
}
