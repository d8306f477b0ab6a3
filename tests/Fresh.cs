using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RangeTests {

	// Each test starts from empty PlayerPrefs and the start program's own scene.
	public class Fresh {
		protected Game TheGame;

		public Fresh () {
			System.Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "range-tests-prefs.txt"));
			PlayerPrefs.DeleteAll();
			System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			Game.HasCamera = false;
			Game.LastFire = 0;
			Social.localUser = new LocalUser();
			SystemInfo.deviceUniqueIdentifier = System.Guid.NewGuid().ToString();
			WebCamTexture.devices = new[] { new WebCamDevice { name = "Stand-in camera" } };
		}

		protected void Start (params string[] Commands) {
			TheGame = Player.Scene();
			Do(Commands);
		}

		protected string Do (params string[] Commands) { return string.Concat(Commands.Select(Player.Do)); }

		// What the stand-ins print (share addresses, vibration, leaderboards) while the commands run
		protected string Printed (params string[] Commands) {
			var Before = System.Console.Out;
			var Output = new StringWriter();
			System.Console.SetOut(Output);
			try { Do(Commands); } finally { System.Console.SetOut(Before); }
			return Output.ToString();
		}

		protected static string Text (string Name) { return ((GUIText)Game.Menu.Get(Name)).text; }

		protected static bool Shown (string Name) { return Game.Menu.Get(Name).gameObject.activeInHierarchy; }

		// A new user through the tutorial, holding the revolver of locker 0
		protected void AfterTutorial () {
			Start("wait 12", "tap PopupOK", "tap Days", "wait 8", "tap PopupOK", "tap 0", "tap PopupOK", "tap 0", "tap PopupOK");
			TheGame.transform.position = new Vector3(0, 0, 0);
		}
	}
}
