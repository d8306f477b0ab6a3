// The host's part, standing in for the Unity player: it starts the game server's stand-in, loads the scene as
// blank placeholders, runs frames and reads typed commands, one a line:
//   tap [NAME]     touch a shown button, or a world object through the camera (the screen centre without NAME)
//   swipe DX DY    drag across the screen by that many pixels
//   turn NAME      point the device at a world object (the gyroscope's attitude)
//   wait SECONDS   let game time pass
// After each command it prints every shown text that changed, as `name: text`. End of input quits, saving PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Builds the scene, then turns each typed command into faked touch frames, a set gyroscope
/// attitude or a run of frames, and returns the texts that changed. Printed keeps the last text
/// reported for each text object, so Changes prints only differences; Scene clears it and resets
/// the scene, so Scene must run before Do.
/// </summary>
public static class Player {

	public static Game TheGame;
	static Dictionary<GameObject, string> Printed = new Dictionary<GameObject, string>();

	public static void Main () {
		Scene();
		string Line;
		while ((Line = Console.ReadLine()) != null) Console.Write(Do(Line));
		PlayerPrefs.Save();
	}

	static GameObject Thing (string Name, float X, float Y, float Z, float Width, float Height, int Layer, bool Solid) {
		var Made = new GameObject(Name) { layer = Layer };
		Made.transform.position = new Vector3(X, Y, Z);
		Made.transform.localScale = new Vector3(Width, Height, 0.5f);
		Made.AddComponent<Renderer>();
		if (Solid) Made.AddComponent<Collider>();
		return Made;
	}

	static void Child (GameObject Parent, string Name) { new GameObject(Name).transform.parent = Parent.transform; }

	// The scene as Unity loads it: the camera with its behaviours, and every public field of Game filled
	public static Game Scene () {
		UnityEngine.Object.ResetScene();
		Printed.Clear();
		Settings.Server = Server.Start();
		// A fixed starting attitude, unlike Unity, where the gyroscope reports the device's real
		// orientation every frame.
		Input.gyro.attitude = Quaternion.Euler(24, 0, 0); // the phone held a little tilted down
		var Camera = new GameObject("Main Camera");
		Camera.AddComponent<Camera>().fieldOfView = 30;
		TheGame = Camera.AddComponent<Game>();
		var Menu = Camera.AddComponent<Menus>();
		Camera.AddComponent<Guns>();
		Camera.AddComponent<Gyro>();

		TheGame.Lockers = new GameObject[Guns.AllGuns.Length];
		TheGame.GunsStationary = new GameObject[Guns.AllGuns.Length];
		for (int i = 0; i < Guns.AllGuns.Length; i++) {
			var Locker = TheGame.Lockers[i] = Thing(i.ToString(), 3.05f + 1.35f * i, 0, 5, 1.2f, 2, 0, true);
			Child(Locker, "Door");
			Child(Locker.transform.Find("Door").gameObject, "Lock");
			if (i > 28) Child(Locker, "Door2");
			TheGame.GunsStationary[i] = Thing("Gun" + i, Locker.transform.position.x, 0, 5, 0.5f, 0.3f, 0, false);
			TheGame.GunsStationary[i].GetComponent<Renderer>().sharedMaterial = Guns.AllGuns[i].Held.transform.Find("Body").GetComponent<Renderer>().sharedMaterial;
		}
		var Signs = new string[] { "Days", "Warp", "Multi", "Free", "Settings", "Friends", "User", "More" };
		for (int i = 0; i < Signs.Length; i++) Thing(Signs[i], -1.2f + i % 4 * 0.8f, i < 4 ? 0.4f : -0.4f, 4, 0.6f, 0.5f, 10, true);
		TheGame.FreeShootSign = GameObject.Find("Free");
		TheGame.PlayerSign2 = GameObject.Find("Multi");
		TheGame.SettingsSign = GameObject.Find("Settings");
		TheGame.SettingsSign.SetActive(false);
		TheGame.SignWarpMat = GameObject.Find("Warp").GetComponent<Renderer>().sharedMaterial;
		var Target = Thing("Target", 0, 0, -500, 1.2f, 1.2f, 12, true);
		Target.SetActive(false);
		TheGame.TheTarget = Target.transform;
		TheGame.PlateShatter = Thing("Shatter", 0, 0, -1000, 0.24f, 0.24f, 0, false);
		for (int i = 0; i < 4; i++) Thing("Shard", 0, 0, -1000, 0.1f, 0.1f, 0, false).AddComponent<Rigidbody>().transform.parent = TheGame.PlateShatter.transform;
		TheGame.ThePlane = Thing("Plane", 0, 0, 600, 1, 1, 11, false);
		TheGame.ShootingEnvironment = new GameObject("ShootingEnvironment");
		TheGame.ShootingEnvironment.SetActive(false);

		foreach (var Field in typeof(Game).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			var Type = Field.FieldType;
			object Value = null;
			if (Field.GetValue(TheGame) != null || Type == typeof(Transform[])) continue;
			if (Type == typeof(Material[])) Value = Enumerable.Range(0, 4).Select(i => new Material { name = Field.Name + i }).ToArray();
			else if (typeof(GUIElement).IsAssignableFrom(Type)) Value = Menu.Get(Field.Name);
			else if (Type == typeof(TextMesh)) {
				var Made = new GameObject(Field.Name);
				Made.AddComponent<Renderer>();
				Value = Made.AddComponent<TextMesh>();
			}
			else if (Type == typeof(Camera)) Value = new GameObject(Field.Name).AddComponent<Camera>();
			else if (Type == typeof(Light)) Value = new GameObject(Field.Name).AddComponent<Light>();
			else if (Type == typeof(GameObject)) Value = new GameObject(Field.Name);
			else {
				Value = Activator.CreateInstance(Type);
				((UnityEngine.Object)Value).name = Field.Name;
			}
			Field.SetValue(TheGame, Value);
		}
		return TheGame;
	}

	static void Frame (Vector2 Point, TouchPhase Phase) {
		// A touch lives for exactly one frame here, while Unity reports whatever is on the screen
		// each frame.
		Input.touches = new Touch[] { new Touch { position = Point, phase = Phase } };
		MonoBehaviour.Frame();
		Input.touches = new Touch[0];
	}

	static void Wait (float Seconds) {
		for (float Passed = 0; Passed < Seconds - 0.001f; Passed += Time.deltaTime) MonoBehaviour.Frame();
	}

	// The nearest shown object of that name that can be touched
	static GameObject Find (string Name) {
		return GameObject.All.Where(Each => Each.name == Name && Each.activeInHierarchy && (Each.GetComponent<Collider>() != null || Each.GetComponent<GUITexture>() != null))
			.OrderBy(Each => Each.GetComponent<GUITexture>() != null ? -1 : (Each.transform.position - TheGame.transform.position).magnitude).FirstOrDefault();
	}

	static Vector2 ScreenPoint (GameObject Thing) {
		var Button = Thing.GetComponent<GUITexture>();
		if (Button != null) return new Vector2(Thing.transform.position.x * Screen.width + Button.pixelInset.width / 2,
			Thing.transform.position.y * Screen.height + Button.pixelInset.height / 2);
		var Point = ((Camera)TheGame.GetComponent(typeof(Camera))).WorldToScreenPoint(Thing.transform.position);
		return Point.z > 0 ? new Vector2(Point.x, Point.y) : new Vector2(-1, -1);
	}

	public static string Do (string Command) {
		var Words = Command.Trim().Split(' ');
		var Centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		GameObject Named = Words.Length > 1 ? Find(Words[1]) : null;
		if (Words.Length > 1 && Named == null && Words[0] != "wait" && Words[0] != "swipe") return "Nothing shown is named " + Words[1] + "\n";
		if (Words[0] == "tap") {
			var Point = Named == null ? Centre : ScreenPoint(Named);
			if (Point.x < 0 || Point.y < 0 || Point.x > Screen.width || Point.y > Screen.height) return Words[1] + " is not in view\n";
			Frame(Point, TouchPhase.Began);
			Frame(Point, TouchPhase.Ended);
			Wait(0.5f);
		} else if (Words[0] == "swipe" && Words.Length == 3) {
			var Drag = new Vector2(float.Parse(Words[1], CultureInfo.InvariantCulture), float.Parse(Words[2], CultureInfo.InvariantCulture));
			Frame(Centre, TouchPhase.Began);
			for (int i = 1; i <= 6; i++) Frame(new Vector2(Centre.x + Drag.x * i / 6, Centre.y + Drag.y * i / 6), TouchPhase.Moved);
			Frame(new Vector2(Centre.x + Drag.x, Centre.y + Drag.y), TouchPhase.Ended);
			Wait(0.5f);
		} else if (Words[0] == "turn" && Named != null) {
			var Wanted = Quaternion.LookRotation(Named.transform.position - TheGame.transform.position);
			// Unlike a real device, the attitude is chosen so that Gyro.UpdateGyro's product
			// Euler(Swiped.y, Swiped.x, 0) * Euler(-TiltOffset, 0, 0) * attitude comes out as
			// exactly Wanted. The tilt factors cancel because both turn about the same axis, and
			// the inverse cancels the swipe.
			Input.gyro.attitude = Quaternion.Euler(Gyro.TiltOffset, 0, 0) * Quaternion.Inverse(Quaternion.Euler(Gyro.Swiped.y, Gyro.Swiped.x, 0)) * Wanted;
			Wait(0.5f);
		} else if (Words[0] == "wait" && Words.Length == 2) Wait(float.Parse(Words[1], CultureInfo.InvariantCulture));
		else return "Commands: tap [NAME], swipe DX DY, turn NAME, wait SECONDS\n";
		return Changes();
	}

	// Every shown text that changed since the last command
	static string Changes () {
		var Output = new StringBuilder();
		foreach (var Each in GameObject.All.ToArray()) {
			var Gui = Each.GetComponent<GUIText>();
			var Mesh = Each.GetComponent<TextMesh>();
			if (Gui == null && Mesh == null) continue;
			string Text = null, Last;
			if (Each.activeInHierarchy && (Gui != null ? Gui.enabled : Each.GetComponent<Renderer>().enabled)) Text = Gui != null ? Gui.text : Mesh.text;
			if (Text == null && Mesh != null) continue; // a blinking world text is not new each time it shows
			Printed.TryGetValue(Each, out Last);
			if (!string.IsNullOrEmpty(Text) && Text != Last) Output.Append(Each.name + ": " + Text.Replace("\n", " / ") + "\n");
			Printed[Each] = Text;
		}
		return Output.ToString();
	}
}
