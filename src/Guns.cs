/*
 * Guns reads the gun table from the Guns text resource and shares the equipped gun through statics
 * that Equip and Unequip set. UpdateGun turns touches not taken by the menus into swipes, which
 * add to Gyro.Swiped, and taps, which call Fire. It also starts a reload when the magazine is
 * empty or Reload was chosen. Fire spends a round, casts a ray with random spread through the
 * screen centre, and passes the point to the Game component's GunsFired and the hit to GunsHit.
 * OpponentFire replays a recorded shot the same way, and AllowFireReload and AllowOpponentFire
 * gate both paths.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

public class GunClass {
	public string Name;
	public int Requirement;
	public int MaxAmmo;
	public float Accuracy;
	public AudioClip Fire;
	public GameObject Held;
}

public class BulletInfo {
	public RaycastHit RayHit;
	public bool WasYou;
}

public class Guns : MonoBehaviour {

	/// <summary>
	/// Indexed in the resource's line order. CurrentGun stays -1 until Equip, and Fire, Reload and
	/// ShowAmmo index AllGuns by it, so a gun must be equipped first.
	/// </summary>
	public static GunClass[] AllGuns;
	public static int CurrentGun;
	public static GameObject Weapon;
	public static bool IsFlashing;
	public static bool AllowFireReload;
	public static bool AllowOpponentFire;
	public static AudioSource OppGunSource;
	public static Vector3 OpponentBulletPosition;

	/// <summary>
	/// Starts at 0, so the first UpdateGun with AllowFireReload set begins a reload that fills the
	/// magazine.
	/// </summary>
	private int Ammo;
	private bool Reloading;
	private bool IsSwipe;
	private Vector2 TouchStart;
	private Vector2 TLastFrame;
	private AudioSource GunSource;

	public virtual void Awake () {
		CurrentGun = -1;
		Weapon = null;
		OppGunSource = gameObject.AddComponent<AudioSource>();
		GunSource = gameObject.AddComponent<AudioSource>();
		// One line a gun: name|requirement|max ammo|accuracy
		var Lines = ((TextAsset)Resources.Load("Guns")).text.Trim().Split('\n');
		AllGuns = new GunClass[Lines.Length];
		for (int i = 0; i < Lines.Length; i++) {
			var Bits = Lines[i].Trim().Split('|');
			var Held = new GameObject(Bits[0]);
			// Each held gun gets a Body child with a Renderer and a MuzzleFlash child, and stays
			// inactive until Equip.
			new GameObject("Body").AddComponent<Renderer>().transform.parent = Held.transform;
			new GameObject("MuzzleFlash").transform.parent = Held.transform;
			Held.SetActive(false);
			AllGuns[i] = new GunClass { Name = Bits[0], Requirement = int.Parse(Bits[1]), MaxAmmo = int.Parse(Bits[2]),
				Accuracy = float.Parse(Bits[3], CultureInfo.InvariantCulture), Fire = new AudioClip { name = Bits[0] }, Held = Held };
		}
	}

	/// <summary>
	/// Only activates the new gun; a gun equipped before stays active unless Unequip ran first.
	/// </summary>
	public static void Equip (int Index) {
		CurrentGun = Index;
		Weapon = AllGuns[Index].Held;
		Weapon.SetActive(true);
	}

	public static void Unequip () {
		Weapon.SetActive(false);
		Weapon = null;
	}

	public static void ToggleVibration (bool On) {
		Saver.Set("Vibration", On);
		Saver.Save();
	}

	public static IEnumerator ShowPoints (int Points) {
		var Fonts = new GUIText[] { (GUIText)Game.Menu.Get("PointFont1"), (GUIText)Game.Menu.Get("PointFont2") };
		foreach (var Font in Fonts) {
			Font.text = "+" + Points;
			Font.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(0.6f);
		foreach (var Font in Fonts) Font.gameObject.SetActive(false);
	}

	// Each frame outside the range: swipes and the gyroscope turn the view, taps fire
	public virtual void UpdateGun () {
		foreach (CustomTouch TheTouch in Menus.Touches) {
			if (Game.Menu.Began(TheTouch)) {
				TouchStart = TheTouch.position;
				TLastFrame = TheTouch.position;
				IsSwipe = false;
			} else if (Game.Menu.Moved(TheTouch)) {
				// The threshold scales with screen density: 15 points at 163 dpi, so 30 pixels at
				// 326 dpi. Once past it, the touch stays a swipe, so its end fires nothing.
				if (Vector2.Distance(TheTouch.position, TouchStart) > 15 * Settings.DPI / 163) IsSwipe = true;
				if (IsSwipe) {
					float Direction = Gyro.InvertSwipe ? -1 : 1;
					// Adds the movement since the last frame times the sensitivity: with
					// sensitivity 0.1, a 50-pixel drag to the right turns 5 degrees. Upward drags
					// lower y, and InvertSwipe flips both axes.
					Gyro.Swiped = new Vector2(Gyro.Swiped.x + (TheTouch.position.x - TLastFrame.x) * Gyro.SwipeSensitivity * Direction,
						Gyro.Swiped.y - (TheTouch.position.y - TLastFrame.y) * Gyro.SwipeSensitivity * Direction);
				}
				TLastFrame = TheTouch.position;
			} else if (!IsSwipe && Game.Menu.Ended(TheTouch)) Fire();
		}
		if (AllowFireReload && !Reloading && (Ammo == 0 || Menus.SelectedButton == "Reload")) StartCoroutine(Reload());
		if (Gyro.UseGyro) ((Gyro)GetComponent(typeof(Gyro))).UpdateGyro();
		else transform.rotation = Quaternion.Euler(Gyro.Swiped.y, Gyro.Swiped.x, 0);
	}

	// A shot at the crosshair, spread by the gun's accuracy
	public virtual void Fire () {
		if (!AllowFireReload || Reloading || Ammo <= 0) return;
		Ammo--;
		ShowAmmo();
		GunSource.PlayOneShot(AllGuns[CurrentGun].Fire, 1);
		if (Saver.GetBoolean("Vibration")) Handheld.Vibrate();
		StartCoroutine(Flash());
		// Accuracy 0.9 gives up to 0.2 degrees of pitch and yaw either way; accuracy 1 gives none.
		float Spread = (1 - AllGuns[CurrentGun].Accuracy) * 2;
		var Aim = ((Camera)GetComponent(typeof(Camera))).ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
		var Direction = Quaternion.Euler(Random.Range(-Spread, Spread), Random.Range(-Spread, Spread), 0) * Aim.direction;
		var Bullet = new BulletInfo { WasYou = true };
		var TheGame = (Game)GetComponent(typeof(Game));
		// If nothing is hit within 3000 units, the point 3000 units along the ray is passed
		// instead. GunsHit still gets the bullet, with its hit empty.
		if (Physics.Raycast(new Ray(Aim.origin, Direction), out Bullet.RayHit, 3000)) TheGame.GunsFired(Bullet.RayHit.point);
		else TheGame.GunsFired(Aim.origin + Direction * 3000);
		TheGame.GunsHit(Bullet);
	}

	public virtual IEnumerator Flash () {
		IsFlashing = true;
		yield return new WaitForSeconds(0.05f);
		IsFlashing = false;
	}

	public virtual IEnumerator Reload () {
		Reloading = true;
		((GUIText)Game.Menu.Get("GunsAmmo")).text = Loc.L("Reloading");
		yield return new WaitForSeconds(1.5f);
		Ammo = AllGuns[CurrentGun].MaxAmmo;
		Reloading = false;
		ShowAmmo();
	}

	public virtual void ShowAmmo () {
		((GUIText)Game.Menu.Get("GunsAmmo")).text = Ammo + "/" + AllGuns[CurrentGun].MaxAmmo;
	}

	// A recorded shot of the opponent's, from its side at that point
	public virtual IEnumerator OpponentFire (string Destination) {
		if (!AllowOpponentFire) yield break;
		var Bits = Destination.Split(',');
		// Destination is x,y,z in invariant culture, for example 1.5,0,20.
		var Point = new Vector3(float.Parse(Bits[0], CultureInfo.InvariantCulture), float.Parse(Bits[1], CultureInfo.InvariantCulture), float.Parse(Bits[2], CultureInfo.InvariantCulture));
		OppGunSource.PlayOneShot(OppGunSource.clip, 1);
		var Bullet = new BulletInfo();
		// No distance limit, so the ray can hit beyond the point; WasYou stays false for GunsHit.
		Physics.Raycast(OpponentBulletPosition, Point - OpponentBulletPosition, out Bullet.RayHit);
		((Game)GetComponent(typeof(Game))).GunsHit(Bullet);
	}
}
