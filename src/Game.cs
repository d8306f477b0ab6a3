/*
 * Runs a mobile gun-collecting shooter with two kinds of scene. The first is a locker room: the
 * camera is swiped along a row of lockers, tapping unlocks and equips guns, and a daily check-in
 * advances the saved day count. The second covers matches and practice: glass targets surround a
 * point, and a live webcam image, when a camera exists, fills the background. Start looks up GUI
 * handles through Menus, pools 512 targets and loads saved progress from Saver. Update branches on
 * Menus.GameMode, and SetupGame prepares each mode. The check-in fields Days, CheckInTime and
 * SecondsElapsed are shared by RunCounter, CheckIn and the server callbacks. UnlockLockers
 * recomputes which lockers open whenever Days, Shares or Friends change.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Purchasing;
using System;
using System.Globalization;

[System.Serializable]

public class Game : MonoBehaviour{

	/// <summary>
	/// Display guns, indexed by locker index. SwapGun hides the renderer of the one currently
	/// equipped and tints its shared material, which Update then reads through Mat.
	/// </summary>
	public GameObject[] GunsStationary;
	public GameObject Webcam;
	public GameObject[] Lockers;
	public GameObject PlateShatter;
	public GameObject FreeShootSign;
	public GameObject PlayerSign2;
	public GameObject ShootingEnvironment;
	
	public Texture2D FreeShoot;
	public Texture2D VirtReal;
	
	private GUIText ScoreFontYou;
	private GUIText ScoreFontOpp;
	private GUIText TimerFont;
	private GUIText PointFont1;
	private GUIText PointFont2;
	private GUIText NameFontYou;
	
	public Material[] TargetMaterials;
	public Material FlashMat;
	public Material[] QualityMats;
	public Material SignWarpMat;
	public Texture2D FlashOn;
	public Texture2D FlashOff;
	public TextMesh GunName;
	public TextMesh GunStats;
	public TextMesh DayText;
	public TextMesh DayCountdownText;
	public TextMesh FriendText;
	
	public TextMesh TypePocketPistolText;
	public TextMesh TypeHandgunsText;
	public TextMesh TypeSpecialsText;
	public TextMesh TypeRiflesText;
	public TextMesh TypeSuperRiflesText;
	public TextMesh TypeArmsOfGodText;
	
	public Camera CameraOrtho;
	
	public AudioClip BeepLow;
	public AudioClip BeepHigh;
	public AudioClip Locker;
	public AudioClip Retrieve;
	public AudioClip NewDay;
	public AudioClip ButtonSound;
	public AudioClip Back;
	
	private Shader DiffuseShader;
	private Shader BumpedShader;
	private Shader SpecularShader;
	
	/// <summary>
	/// Set true in Start only when at least one webcam device is reported. Every webcam call in
	/// this class is guarded by it.
	/// </summary>
	[System.NonSerialized]
	public static bool HasCamera;
	
	/// <summary>
	/// Per-group unlock counts. CheckLockedStatus increments them as a side effect, and
	/// UnlockLockers zeroes them before recounting.
	/// </summary>
	private int PocketPistolsUnlocked;
	private int HandgunsUnlocked;
	private int SpecialsUnlocked;
	private int RiflesUnlocked;
	private int SuperRiflesUnlocked;
	private int ArmsOfGodUnlocked;
	
	private bool GoldenRevolver;
	
	/// <summary>
	/// True from the moment a server check-in request is sent until CheckIn or MultipleCheckIn
	/// runs. While it is true, RunCounter shows a verifying message instead of the tap prompt.
	/// </summary>
	private bool IsCheckingIn;
	
	// Tutorial
	private int TutorialState;
	
	/// <summary>
	/// Per-match hit and miss counts kept by GunsHit. ResetVariables zeroes the player's pair, and
	/// GameOver turns them into the accuracy bonus.
	/// </summary>
	[System.NonSerialized]
	public static int Makes;
	[System.NonSerialized]
	public static int Misses;
	[System.NonSerialized]
	public static int MakesOpp;
	[System.NonSerialized]
	public static int MissesOpp;
	
	private int ScoreYou;
	private int ScoreOpp;
	
	private Material CurrentWeaponMat;
	
	private float StatsDamage = 1.5f;
	private float StatsSpeed = 0.5f;
	private float StatsAccuracy = 0.5f;
	private float StatsArmor = 0.5f;
	private float StatsOpponentDamage = 1.5f;
	private float StatsOpponentSpeed = 0.75f;
	private float StatsOpponentAccuracy = 0.5f;
	private float StatsOpponentArmor = 0.5f;
	private int StatsOpponentMaxAmmo = 10;
	
	/// <summary>
	/// Days, Shares and the friend count are mirrored from Saver and decide which lockers are
	/// unlocked.
	/// </summary>
	private int Days;
	private int Shares;
	/// <summary>
	/// Wall-clock seconds between the saved last check-in and the moment CheckInTime refers to.
	/// RunCounter adds the session time since CheckInTime to this value.
	/// </summary>
	private float SecondsElapsed;
	/// <summary>
	/// Clamped so it is never negative. Exactly 0 means a check-in is allowed.
	/// </summary>
	private float SecondsRemaining;
	/// <summary>
	/// Time.time of the most recent check-in in this session. It stays 0 until then, so the session
	/// part counts from startup.
	/// </summary>
	private float CheckInTime;
	
	public GameObject ThePlane;
	private Material Mat;
	private WebCamTexture webCamTexture;
	private Vector2 WebcamRes;
	private Color DiffuseColor;
	/// <summary>
	/// Four pixel samples each for diffuse and specular tinting. They are allocated only when a
	/// camera exists, which is why only the camera branch of Update touches them.
	/// </summary>
	private Color [] DiffuseColors;
	private Color SpecColor;
	private Color [] SpecColors;
	
	private Vector2 TouchStart;
	/// <summary>
	/// Horizontal camera velocity in the locker room. Drags add to it, taps on lockers pull it
	/// toward the locker, and Update damps it by SlowDownScale every frame.
	/// </summary>
	private float CameraInc;
	private Vector2 TLastFrame;
	private bool IsSwipe;
	private float SlowDownScale;
	
	public Light DirectionalLight;
	
	public Transform TheTarget;
	public Transform[] Targets;
	public GameObject SettingsSign;
	
	/// <summary>
	/// Targets still standing in the current match. SetupGame resets it to the pool size, and
	/// GunsHit ends the match when it reaches 0.
	/// </summary>
	private int TargetsLeft;
	
	[System.NonSerialized]
	public static Menus Menu;
	[System.NonSerialized]
	public static float LastFire;
	
	private GUITexture[] AchievementTextures;
	private GUIText[] AchievementNames;
	private GUIText[] AchievementDescriptions;
	
	/// <summary>
	/// True only while the first-run tutorial is active. The sign buttons and the locked-locker
	/// popups are ignored while it is set.
	/// </summary>
	private bool FirstLaunch;
	
	public GUIText StorePrice0;
	public GUIText StorePrice1;
	public GUIText StorePrice2;
	public GUIText StorePricePro;
	public GUITexture StoreProPack;
	public GUITexture StoreVideo;
	
	private bool TiltedDown;

	public virtual void Start () {
	
		// Menu has to be fetched first, because every GUIText below is looked up by name through
		// it.
		Menu = (Menus)GetComponent (typeof(Menus));
		ScoreFontYou = (GUIText)Menu.Get("ScoreFontYou");
		ScoreFontOpp = (GUIText)Menu.Get("ScoreFontOpp");
		TimerFont = (GUIText)Menu.Get("TimerFont");
		PointFont1 = (GUIText)Menu.Get("PointFont1");
		PointFont2 = (GUIText)Menu.Get("PointFont2");
		NameFontYou = (GUIText)Menu.Get("NameFontYou");
		
		ScoreFontYou.text = "0";
		ScoreFontOpp.text = "0";
		
		// The webcam is requested at the screen size divided by Factor, which ends up as 4. A
		// 1136x640 screen, for example, requests 284x160 at 30 fps.
		int Factor = 1;
		int FPS = 30;
		if (Settings.Quality >= 4) Factor = 2;
		else Factor = 4;
		Factor = 4;
		
		// HasCamera stays false when the device list is null or empty, and the first listed device
		// is the one used.
		if (WebCamTexture.devices != null) if (WebCamTexture.devices.Length > 0) HasCamera = true;
		if (HasCamera == true) {
			var cam= WebCamTexture.devices[0].name;
			webCamTexture = new WebCamTexture(cam, Screen.width / Factor, Screen.height / Factor, FPS);
			// This is only the size read right after construction. Update re-reads the real size
			// every frame once the texture is playing.
			WebcamRes = new Vector2(webCamTexture.width, webCamTexture.height);
			webCamTexture.Play();
			transform.localScale = new Vector3 (Screen.width / 2, Screen.height / 2, 1);
			ThePlane.GetComponent<Renderer>().sharedMaterial.mainTexture = webCamTexture;
			DiffuseColors = new Color [4];
			SpecColors = new Color [4];
		}
		
		// An orthographic size of half the screen height makes one world unit one pixel. The plane
		// is scaled to half the screen, and the negative y flips it vertically.
		CameraOrtho.orthographicSize = Screen.height / 2;
		ThePlane.transform.localScale = new Vector3 (Screen.width / 2, -Screen.height / 2, 1);
		
		DiffuseShader = Shader.Find("Mobile/Diffuse");
		// Below quality 4 the bumped shader is just the diffuse one, so every QualityMats entry
		// and display gun drops normal mapping.
		if (Settings.Quality >= 4) BumpedShader = Shader.Find("Mobile/Bumped Diffuse");
		else BumpedShader = DiffuseShader;
		SpecularShader = Shader.Find("Bumped Specular");
		for (int i = 0; i < QualityMats.Length; i++) QualityMats[i].shader = BumpedShader;
		
		// Offsets FreeShoot Quad if we do not support Gyroscope
		if (!SystemInfo.supportsGyroscope && !Application.isEditor) {
			// The sign is moved to y 0 and the second player sign is hidden on devices without a
			// gyroscope, except in the editor.
			FreeShootSign.transform.localPosition = new Vector3 (FreeShootSign.transform.localPosition.x, 0, FreeShootSign.transform.localPosition.z);
			PlayerSign2.SetActive(false);
		}
		
		if (!HasCamera) FreeShootSign.GetComponent<Renderer>().sharedMaterial.mainTexture = FreeShoot;
		else FreeShootSign.GetComponent<Renderer>().sharedMaterial.mainTexture = VirtReal;
		
		// The settings sign only offers vibration, so it appears only on devices that can vibrate.
		if (SystemInfo.supportsVibration) SettingsSign.SetActive(true);
		
		SignWarpMat.mainTexture= FlashOn;
		
		// 512 targets are built once and parked at z -500. Each name is a point value that GunsHit
		// parses: indices 0-159 are "1", 160-319 "2", 320-479 "3" and 480-511 "4". The name minus
		// one is also the TargetMaterials index, both here and for the shards.
		var Parent = new GameObject("TargetParent");
		Targets = new Transform[512];
		for (int i = 0; i < Targets.Length; i++) {
			Targets[i] = Instantiate(TheTarget, new Vector3(0, 0, -500), Quaternion.identity);
			Targets[i].gameObject.tag = "Glass";
			if (i < 160) {
				Targets[i].gameObject.name = "1";
				Targets[i].gameObject.GetComponent<Renderer>().sharedMaterial = TargetMaterials[0];
			} else if (i < 320) {
				Targets[i].gameObject.name = "2";
				Targets[i].gameObject.GetComponent<Renderer>().sharedMaterial = TargetMaterials[1];
			} else if (i < 480) {
				Targets[i].gameObject.name = "3";
				Targets[i].gameObject.GetComponent<Renderer>().sharedMaterial = TargetMaterials[2];
			} else if (i < 512) {
				Targets[i].gameObject.name = "4";
				Targets[i].gameObject.GetComponent<Renderer>().sharedMaterial = TargetMaterials[3];
			}
			Targets[i].transform.parent = Parent.transform;
		}
		
		// These are shared materials, so the grey 0.5 colour and low shininess apply to every
		// renderer using them. This is the unequipped look that ResetVariables restores.
		for (int i = 0; i < GunsStationary.Length; i++) {
			GunsStationary[i].GetComponent<Renderer>().sharedMaterial.shader = BumpedShader;
			GunsStationary[i].GetComponent<Renderer>().sharedMaterial.color = new Color(0.5f, 0.5f, 0.5f);
			GunsStationary[i].GetComponent<Renderer>().sharedMaterial.SetFloat("_Shininess", 0.1f);
			GunsStationary[i].GetComponent<Renderer>().sharedMaterial.SetColor("_SpecColor", new Color(0.5f, 0.5f, 0.5f));
		}
		
		// A truly first run has no LaunchedBefore flag and an empty FirstLaunch key, and it starts
		// the tutorial at state 1. Every other run starts the sign flicker instead, which
		// RunTutorial starts itself when the tutorial ends.
		if (!Saver.GetBoolean("LaunchedBefore")) {
		
			if (Saver.Get("FirstLaunch") == string.Empty) {
				FirstLaunch = true;
				TutorialState = 1;
			}
			else StartCoroutine("FlashSign");
			Saver.Set("LaunchedBefore", true);
			
		} else StartCoroutine("FlashSign");
		
		GoldenRevolver = Saver.GetBoolean("GoldenRevolver");
		
		Days = Saver.GetInt("Days");
		DayText.text = "Day  " + Days;
		FriendText.text = Saver.GetInt("Friends") + "";
		Shares = Saver.GetInt("Shares");
		// The seconds since the saved check-in, taken from the wall clock. With CheckInTime still
		// 0, RunCounter then counts session time from startup.
		SecondsElapsed = (float)(DateTime.Now - Saver.GetDate("LastCheckIn")).TotalSeconds;
		
		// This must run after Days, Shares and Friends are loaded, because the locker unlock tests
		// read them.
		UnlockLockers ();
		
		// The opponent's fire sound defaults to gun 0 until MatchPrefixOpponent picks the
		// opponent's gun.
		Guns.OppGunSource.clip = Guns.AllGuns[0].Fire;
		
		InitializeCheckin();

		// Arrays are sized to App.Achievements, and each achievement i is looked up by the names
		// Achievements{i}, {i}Name and {i}Description. The names are written once here in upper
		// case, and descriptions are filled when the achievements screen opens.
		AchievementTextures = new GUITexture[App.Achievements.Length];
		AchievementNames = new GUIText[App.Achievements.Length];
		AchievementDescriptions = new GUIText[App.Achievements.Length];
		
		for (int i = 0; i < App.Achievements.Length; i++) {
			AchievementTextures[i] = (GUITexture)Menu.Get("Achievements" + i).GetComponent(typeof(GUITexture));
			((GUIText)Menu.Get("Achievements" + i + "Name").GetComponent(typeof(GUIText))).text = App.Achievements[i].Name.ToUpper();
			AchievementNames[i] = (GUIText)Menu.Get("Achievements" + i + "Name").GetComponent(typeof(GUIText));
			AchievementDescriptions[i] = (GUIText)Menu.Get("Achievements" + i + "Description").GetComponent(typeof(GUIText));
		}
		
		// Mode 0 is the locker room.
		StartCoroutine(Menu.LoadGame(0));
	}
	
	/// <summary>
	/// Returns the first of six comma-separated integers stored under the key, but only when the
	/// sixth equals One + (Two+1)^2*(Three+3) + ((Four+3)*Five)^2, and 0 otherwise. For
	/// "5,1,2,0,1,34" the check is 5 + 4*5 + 9 = 34, so it returns 5. Fewer than six parts, or a
	/// part that is not a number, throws.
	/// </summary>
	public virtual int Decode (string TheVariable) {
		var Bits = PlayerPrefs.GetString(TheVariable).Split(","[0]);
		var One = int.Parse (Bits[0]);
		var Two = int.Parse (Bits[1]);
		var Three = int.Parse (Bits[2]);
		var Four = int.Parse (Bits[3]);
		var Five = int.Parse (Bits[4]);
		var Value = int.Parse (Bits[5]);
		if (Value == One + Mathf.Pow(Two + 1, 2) * (Three + 3) + Mathf.Pow((Four + 3) * Five, 2)) return One;
		else return 0;
	}
	
	public virtual void Update () {
	
		// Buttons are checked every frame in all modes, before any touch handling.
		Menu.CheckButtons();
		
		if (Menus.GameMode == 0) {
		
			// A touch begins by resetting drag state. If it moves farther than 15 points scaled by
			// DPI/163 (30 pixels at 326 DPI), it becomes a swipe. Only a touch that ends without
			// becoming a swipe counts as a tap and raycasts.
			foreach (CustomTouch TheTouch in Menus.Touches) {
				if (Menu.Began (TheTouch)) {
					CameraInc = 0;
					TouchStart = TheTouch.position;
					TLastFrame = new Vector2 (TheTouch.position.x, TheTouch.position.y);
					IsSwipe = false;
				} else if (Menu.Moved (TheTouch)) {
					if (Vector2.Distance(TheTouch.position, TouchStart) > 15 * Settings.DPI / 163) {
						IsSwipe = true;
						SlowDownScale = 1.5f;
						// Horizontal drag feeds velocity rather than position. A 30 pixel drag at
						// 326 DPI subtracts 30/2/15 = 1 from CameraInc, while vertical drag
						// pitches the camera directly.
						CameraInc -= (TheTouch.position.x - TLastFrame.x) / (Settings.DPI / 163) / 15;
						transform.eulerAngles += new Vector3((TheTouch.position.y - TLastFrame.y) / (Settings.DPI / 163) / 10, 0, 0);
						}
					TLastFrame = TheTouch.position;
				} else if (IsSwipe == false && Menu.Ended(TheTouch)) {
					Ray ray = ((Camera)GetComponent(typeof(Camera))).ScreenPointToRay(new Vector3 (TheTouch.position.x, TheTouch.position.y, 0));
					RaycastHit hit = new RaycastHit();
					if (Physics.Raycast (ray, out hit, 3000)) {
						// Layer 10 objects are handled by name. Any other collider the ray hits is
						// parsed as a locker index from its name, so each such object must be
						// named with an integer.
						if (hit.transform.gameObject.layer == 10) { // Buttons
							string name = hit.transform.gameObject.name;
							
							if (name == "Days") { // Check-in
								// Only allowed once the countdown reaches 0. The very first
								// check-in (Days 0) is done locally with no server call, and it
								// also moves the tutorial from state 1 to 2.
								if (SecondsRemaining == 0) {
									Menus.EffectsSource.PlayOneShot(ButtonSound, 0.4f);
									if (Days == 0) {
										CheckIn(0);
										TutorialState++;
									}
									else {
										// The verification code is (n+2)(n+6)(n+1), where n is the
										// length of DeviceID. For n = 16 that is 18*22*17 = 6732.
										int checkInCode = (Settings.DeviceID.Length + 2)
										* (Settings.DeviceID.Length + 6) * (Settings.DeviceID.Length + 1);
										StartCoroutine(Menu.CallScript("Fiend/checkIn.php?tag=" + Settings.DeviceID +
										                               "&vcode=" + checkInCode, CheckinSuccess, CheckinFailure));
										IsCheckingIn = true;
									}
								}
							}
							
							else if (FirstLaunch == false) { // Sign Menus
								if (name == "Warp") ShowStore(); // Show Store
								else if (name == "Multi") { // Show Multiplayer Menu or login
									// A CurrentGun below 0 means nothing is equipped, so matches
									// and practice are refused.
									if (Guns.CurrentGun < 0) Menu.Popup(Loc.L("No gun"), Loc.L("ChooseGunInstructions"));
									else {
										if (Menus.PlayerName != string.Empty) {
											if (Menus.RealtimeMultiplayer()) Menu.Show("Match"); // ios or gamecenter connected
											else StartCoroutine(Menu.FindMatch(1)); // play sim - no gamecenter on ios7, no wifi on android or gamecenter disconnected
										} else Menu.Login(); // launch login menu
										Menus.EffectsSource.PlayOneShot(ButtonSound, 0.4f);
									}
								}
								else if (name == "Free") {
									if (Guns.CurrentGun < 0) Menu.Popup(Loc.L("No gun"), Loc.L("ChooseGunInstructions"));
									else {
										StartCoroutine(Menu.LoadGame(-2));
										Menus.EffectsSource.PlayOneShot(ButtonSound, 0.4f);
									}
								}
								else if (name == "Settings") { // Settings - only vibration for now
									// The popup instance "-9999" is how ButtonWasPressed
									// recognises the vibration choice.
									Menu.Popup2(Loc.L("Vibration"), Loc.L("UseVibration"), "-9999");
								}
								else if (name == "Friends") {
									Menu.Show("Friend");
									Menus.EffectsSource.PlayOneShot(ButtonSound, 0.4f);
								}
								else if (name == "User") {
									Menus.EffectsSource.PlayOneShot(ButtonSound, 0.4f);
									Menu.Show("User");
								}
								else if (name == "More") Menu.Show("More"); // Sign - More
							}
						} else if (CheckLockedStatus(int.Parse(hit.transform.gameObject.name)) == true) {
							int Index = int.Parse(hit.transform.gameObject.name);
							// A door whose local y angle is 10 degrees or less counts as closed,
							// and tapping it opens it. Tapping an already open locker equips its
							// gun, unless that gun is already equipped.
							if (hit.transform.Find("Door").transform.localEulerAngles.y <= 10) {
								// Open Locker
								if (FirstLaunch == true) TutorialState++;
								StartCoroutine(OpenLockerLeft(hit.transform.Find("Door")));
								Menus.EffectsSource.PlayOneShot(Locker, 1);
								// The FirstOpen flag for each locker makes the congratulation
								// popup appear once, and locker 0 never shows it. With fewer than
								// 2 shares the popup asks for sharing. The count is gun 12's
								// requirement minus Shares, so a requirement of 2 and 1 share
								// reads "1 Share".
								if (Index != 0 && !Saver.GetBoolean("FirstOpen" + Index)) {
									if (Shares < 2) {
										var ShareWord = Loc.L("Shares");
										if (Guns.AllGuns[12].Requirement - Shares == 1) ShareWord = Loc.L("Share");
										Menu.PopupShare(Loc.L("Congratulations"), Loc.L("GunUnlocked_1") + " " + Guns.AllGuns[Index].Name +
										Loc.L("GunUnlocked_2") + ". " + Loc.L("ShareGun_1") + " " +
										(Guns.AllGuns[12].Requirement - Shares) + "  " + ShareWord + " " + Loc.L("ShareGun_2"), Index.ToString());
									}
									else Menu.Popup(Loc.L("Congratulations") + "!",
									Loc.L("GunUnlocked_1") + " " + Guns.AllGuns[Index].Name + Loc.L("GunUnlocked_2") + ".");
									Saver.Set("FirstOpen" + Index, true);
								}
								// Lockers above index 28 have a second door that swings the other
								// way.
								if (Index > 28) StartCoroutine(OpenLockerRight(hit.transform.Find("Door2")));

							} else if (Guns.CurrentGun != Index) { // Equip Gun
								if (FirstLaunch == true) TutorialState++;
								SwapGun(Index);
							}
							// A tap steers the camera toward the locker, adding 4.3 times the x
							// distance to its velocity. The stronger damping of 4 (against 1.5 for
							// swipes) makes it settle quickly.
							SlowDownScale = 4f;
							CameraInc -= (transform.position.x - hit.transform.position.x) * 4.3f;
						} else if (!FirstLaunch) {
							int Index = int.Parse(hit.transform.gameObject.name);
							if (Index == 12) {
								Menu.Popup(Loc.L("Not enough shares"), Loc.L("MoreShares_1") + " " + Guns.AllGuns[Index].Requirement + " "
								+ Loc.L("MoreShares_2"));
							} else if (Index == 13) {
								Menu.Popup2(Loc.L("Not enough friends"), Loc.L("MoreFriends_1") + " " + Guns.AllGuns[Index].Requirement + " "
								+ Loc.L("MoreFriends_2"), "-2");
							} else {
								Menu.Popup2(Loc.L("Time required"), Loc.L("MoreTime_1") + " " + Guns.AllGuns[Index].Requirement + ". "
																									+ Loc.L("MoreTime_2"), "-1");
							}
						}
					}
				}
			}
			
			// Exponential decay. At 60 fps with a SlowDownScale of 1.5, the velocity loses about
			// 2.5% per frame.
			CameraInc -= CameraInc * Time.deltaTime * SlowDownScale;
							
			transform.position = new Vector3(transform.position.x + CameraInc * Time.deltaTime, transform.position.y, transform.position.z); // Swipe
			// Keeps the camera between x -1 and 43.5, the span of the locker row.
			transform.position = new Vector3(Mathf.Clamp(transform.position.x, -1, 43.5f), transform.position.y, transform.position.z);
			
			if (Gyro.UseGyro == true) {
				((Gyro)GetComponent(typeof(Gyro))).UpdateGyro();
			}
			
			// In debug builds only, touching with a second finger fetches an incentivized ad.
			if (Debug.isDebugBuild) {
				if (Input.touchCount == 2) {
					if (Input.GetTouch(1).phase == TouchPhase.Began) {
						Heyzap.HZIncentivizedAd.Fetch(); // Temp to avoid Ad bug
					}
				}
			}
			
			// Yaw and roll are zeroed every frame so only pitch survives. The light's yaw then
			// swings 35±20 degrees with the camera's x position.
			transform.eulerAngles = new Vector3 (transform.eulerAngles.x, 0, 0);
			DirectionalLight.transform.eulerAngles = new Vector3 (59, Mathf.Sin (transform.position.x) * 20 + 35, 46);
			
			// Gun Follow
			if(Guns.Weapon != null) {
				// The held weapon turns toward the camera rotation at a rate of 4 per second and
				// copies its position directly.
				Guns.Weapon.transform.rotation = Quaternion.Lerp (Guns.Weapon.transform.rotation, transform.rotation, Time.deltaTime * 4);
				Guns.Weapon.transform.localPosition = transform.position;
			}
				
		} else {
			
			((Guns)GetComponent(typeof(Guns))).UpdateGun ();
			
			// Webcam Position
			if (HasCamera == true && webCamTexture.isPlaying == true) {
				WebcamRes = new Vector2(webCamTexture.width, webCamTexture.height);
				// The plane stays hidden while either webcam dimension is under 150 pixels.
				if (WebcamRes.x < 150 || WebcamRes.y < 150) ThePlane.SetActive(false);
				else {
					if (!ThePlane.activeInHierarchy) ThePlane.SetActive(true);
					// Fits the webcam image to cover the screen. For a 1280x720 camera on a
					// 1024x768 screen, 1.78 > 1.33, so the height becomes 384 and the width
					// -(768*1280/720)*0.5 = -682.7. The width is flipped positive below, and the
					// excess is cropped off screen.
					if (WebcamRes.x * 1.0f / WebcamRes.y  > (Screen.width * 1.0f) / Screen.height){
		  				ThePlane.transform.localScale = new Vector3(ThePlane.transform.localScale.x, -Screen.height * 0.5f, ThePlane.transform.localScale.z);
		  				ThePlane.transform.localScale = new Vector3(- (1.0f * Screen.height * WebcamRes.x) / WebcamRes.y * 0.5f, ThePlane.transform.localScale.y, ThePlane.transform.localScale.z);
					} else {
						ThePlane.transform.localScale = new Vector3(-Screen.width * 0.5f, ThePlane.transform.localScale.y, ThePlane.transform.localScale.z);
		  				ThePlane.transform.localScale = new Vector3(ThePlane.transform.localScale.x, - (1.0f * Screen.width * WebcamRes.y) / WebcamRes.x * 0.5f, ThePlane.transform.localScale.z);
					}
					// LandscapeLeft needs an extra 180 degree roll to keep the image upright.
					if (Screen.orientation == ScreenOrientation.LandscapeLeft) ThePlane.transform.eulerAngles = new Vector3(0,180,180);
					else ThePlane.transform.eulerAngles = new Vector3(0,180,0);
					
					// The x sign is flipped after the scale is chosen, so the mirroring is applied
					// in both aspect cases.
					ThePlane.transform.localScale = new Vector3(ThePlane.transform.localScale.x * -1, ThePlane.transform.localScale.y, ThePlane.transform.localScale.z);
					
					// Sample pixels around the centre
					var Point = WebcamRes;
					// Diffuse samples are taken at the centre ±1/5 of each dimension. On a 640x480
					// image these are x 192 and 448, y 144 and 336. The specular samples below use
					// ±1/25, which gives x 294 and 345, y 220 and 259.
					DiffuseColors[0] = webCamTexture.GetPixels(Mathf.FloorToInt((Point.x / 2) - (Point.x / 5)), Mathf.FloorToInt((Point.y / 2) - (Point.y / 5)), 1, 1)[0];
					DiffuseColors[1] = webCamTexture.GetPixels(Mathf.FloorToInt((Point.x / 2) - (Point.x / 5)), Mathf.FloorToInt((Point.y / 2) + (Point.y / 5)), 1, 1)[0];
					DiffuseColors[2] = webCamTexture.GetPixels(Mathf.FloorToInt((Point.x / 2) + (Point.x / 5)), Mathf.FloorToInt((Point.y / 2) - (Point.y / 5)), 1, 1)[0];
					DiffuseColors[3] = webCamTexture.GetPixels(Mathf.FloorToInt((Point.x / 2) + (Point.x / 5)), Mathf.FloorToInt((Point.y / 2) + (Point.y / 5)), 1, 1)[0];
					
					SpecColors[0] = webCamTexture.GetPixels(Mathf.FloorToInt((Point.x / 2) - (Point.x / 25)), Mathf.FloorToInt((Point.y / 2) - (Point.y / 25)), 1, 1)[0];
					SpecColors[1] = webCamTexture.GetPixels(Mathf.FloorToInt((Point.x / 2) - (Point.x / 25)), Mathf.FloorToInt((Point.y / 2) + (Point.y / 25)), 1, 1)[0];
					SpecColors[2] = webCamTexture.GetPixels(Mathf.FloorToInt((Point.x / 2) + (Point.x / 25)), Mathf.FloorToInt((Point.y / 2) - (Point.y / 25)), 1, 1)[0];
					SpecColors[3] = webCamTexture.GetPixels(Mathf.FloorToInt((Point.x / 2) + (Point.x / 25)), Mathf.FloorToInt((Point.y / 2) + (Point.y / 25)), 1, 1)[0];
					
					// Average camera pixels
					float R = 0;
					float G = 0;
					float B = 0;
					
					float SR = 0;
					float SG = 0;
					float SB = 0;
					
					for (int i = 0; i < 4; i++) {
						R += DiffuseColors[i].r;
						G += DiffuseColors[i].g;
						B += DiffuseColors[i].b;
						
						SR += SpecColors[i].r;
						SG += SpecColors[i].g;
						SB += SpecColors[i].b;
					}
					
					// The diffuse colour is reduced to a grey of the mean channel, while the
					// specular colour keeps its hue. Both are eased in at 10 per second to smooth
					// out camera noise.
					var TempColor = new Color(R / 4, G / 4, B / 4);
					var Average = (TempColor.r + TempColor.g + TempColor.b) / 3;
					var SpecAverage = new Color(SR / 4, SG / 4, SB / 4);
					DiffuseColor = Color.Lerp(DiffuseColor, new Color(Average, Average, Average), Time.deltaTime * 10);
					SpecColor = Color.Lerp(SpecColor, SpecAverage, Time.deltaTime * 10);
					// Mat must already hold the equipped gun's material from SwapGun or
					// RunTutorial. While the muzzle is flashing, a fixed warm colour replaces the
					// camera grey.
					if (Guns.IsFlashing == true) Mat.color = new Color (0.8f, 0.78f, 0.71f);
					else Mat.color = DiffuseColor;
					
					// Golden Revolver
					if (GoldenRevolver == true && Guns.CurrentGun == 0) Mat.color = new Color(Mat.color.r, Mat.color.g, 0, Mat.color.a);
					
					Mat.SetColor("_SpecColor", SpecColor);
				}
			}
		}
	}
	
	public virtual void BeginGame (int Mode) {
		StartCoroutine(Menu.LoadGame(Mode));
	}
	
	/// <summary>
	/// Prepares one mode. 0 is the locker room, -2 is practice, and -1 and 1 are the simulated and
	/// online match. The match branch yields during the countdown, so it has to be run as a
	/// coroutine.
	/// </summary>
	public virtual IEnumerator SetupGame (int Mode) {
		
		// FirstOpen runs the intro fly-in once per session. The ad is skipped on first launch
		// because IntroSequence shows it during tutorial state 1.
		if (Menus.FirstOpen) {
			if (FirstLaunch == false) Menu.FirstAd();
			StartCoroutine("IntroSequence");
			Menus.FirstOpen = false;
		}
		
		Menu.RestartMenus();
		
		// Coming back from practice (-2) to the locker room shows an ad. Coming back from any
		// other mode also resets the camera z to 0.
		if (Menus.LastMode == -2 && Menus.GameMode == 0) Menu.MenuReturnAd();
		if (Menus.LastMode != 0 && Menus.GameMode == 0) {
			transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		}
		
		((Camera)GetComponent(typeof(Camera))).fieldOfView = 30;
		Gyro.TiltOffset = 24;
		StartCoroutine(Tick());
		
		// Locker room: the webcam is stopped, targets and plane are hidden, and the menu
		// coroutines start.
		if (Mode == 0) { // Shooting Range
		
			if (HasCamera) webCamTexture.Stop();
			Gyro.InvertSwipe = true;
			Gyro.SwipeSensitivity = 0.15f;
			if (FirstLaunch == true) StartCoroutine(RunTutorial ());
			
			// Deactivate Targets, Shooting Environment
			for (int i = 0; i < Targets.Length; Targets[i].gameObject.SetActive(false), i++) Targets[i].transform.position = new Vector3 (0, 0, -500);
			if (ShootingEnvironment.activeInHierarchy == true) ShootingEnvironment.SetActive(false);
			ThePlane.SetActive(false);
			CameraOrtho.enabled = false;
		
			// Every part of every held gun except the muzzle flash goes back to the bumped shader,
			// while the equipped material Mat keeps the specular one.
			for (int i = 0; i < Guns.AllGuns.Length; i++) {
				foreach (Transform Limb in Guns.AllGuns[i].Held.transform) {
					if (Limb.gameObject.name != "MuzzleFlash") {
						Limb.GetComponent<Renderer>().sharedMaterial.shader = BumpedShader;
					}
				}
			}
			if (Mat != null) Mat.shader = SpecularShader;
			
			PlayerPrefs.SetString("MenuLoaded", "1");
			
			// These are started by name. Unity can only stop a coroutine by name if it was started
			// by name.
			StartCoroutine("RunCounter");
			StartCoroutine("LockerHoverCheck");
		
		} else { // Match (Online or Simulated), Practice
			
			if (HasCamera) webCamTexture.Play();
			
			StartCoroutine(((Guns)GetComponent(typeof(Guns))).Reload ());
			
			// The camera moves to the target sphere's centre at (0, 0, 500), the point the targets
			// face.
			transform.position = new Vector3(0, transform.position.y, transform.position.z);
			transform.position = new Vector3(transform.position.x, transform.position.y, 500);
			
			NameFontYou.text = Menus.PlayerName;
			
			if (HasCamera == true) Gyro.TiltOffset = 0;
			
			ThePlane.SetActive(true);
			CameraOrtho.enabled = true;
			
			DirectionalLight.transform.eulerAngles = new Vector3 (59, 35, 46);
			
			TimerFont.text = "40.00";
			
			Menu.Show("Guns");
			// Practice has only a pause button. Without a camera it shows the shooting environment
			// and widens the view to 60 degrees.
			if (Mode == -2) { // Practice
				Menu.Show("Pause");
				if (!HasCamera && !ShootingEnvironment.activeInHierarchy) {
					ShootingEnvironment.SetActive(true);
					((Camera)GetComponent(typeof(Camera))).fieldOfView = 60;
				}
				
			} else if (Mode == -1 || Mode == 1) { // Simulation or Match
				Menu.Show("Score");
				
				// Track Some Stuff
				Menus.Score("gamesPlayed");
				Menu.Achievement("playAMatch", 1 * 100);
				
				// Seeding with the absolute value of RandomSeed makes the target layout depend
				// only on that seed. Its sign puts this camera at x -0.5 or 0.5, and opponent
				// bullets start from the mirrored x.
				if (Menus.RandomSeed < 0) transform.position = new Vector3(-0.5f, transform.position.y, transform.position.z);
				else transform.position = new Vector3(0.5f, transform.position.y, transform.position.z);
				UnityEngine.Random.seed = Mathf.Abs(Menus.RandomSeed);
				
				Guns.OpponentBulletPosition = new Vector3(-transform.position.x, transform.position.y, transform.position.z);
				
				TargetsLeft = Targets.Length;
				// Each target lands on a sphere of radius 45 around the centre, with x and z
				// stretched by Offset. The horizontal radius is 31.5, 63, 126 or 252 for the four
				// tiers, and the height stays within ±45. Each target faces the centre.
				for (int i = 0; i < Targets.Length; i++) {
					float Offset = 0;
					if (i < 160) {
						Offset = 0.7f; // Farthest - 5
					} else if (i < 320) {
						Offset = 1.4f; // Norm - 10
					} else if (i < 480) {
						Offset = 2.8f; // Close - 20
					} else if (i < 512) {
						Offset = 5.6f; // Closest -  40
					}
					Vector3 Dir = UnityEngine.Random.onUnitSphere * 45;
					Dir.x *= Offset;
					Dir.z *= Offset;
					Targets[i].transform.position = new Vector3 (0, 0, 500) + Dir;
					Targets[i].transform.LookAt (new Vector3(0, 0, 500));
					Targets[i].gameObject.GetComponent<Collider>().enabled = true;
					Targets[i].gameObject.SetActive(true);
				}
				
				// Three countdown images each fade from alpha 0.5 to 0 at 0.45 per second, about
				// 1.1 s each, with a low beep. A high beep then lets the opponent fire and starts
				// the clock.
				Menu.Show("Countdown");
				var Countdowns = new GUITexture[3];
				Countdowns[0] = (GUITexture)Menu.Get("Countdown3");
				Countdowns[1] = (GUITexture)Menu.Get("Countdown2");
				Countdowns[2] = (GUITexture)Menu.Get("Countdown1");
				for (int i = 0; i < Countdowns.Length; i++) {
					Menus.EffectsSource.PlayOneShot(BeepLow, 0.7f);
					Countdowns[i].gameObject.SetActive(true);
					float Alpha = 0.5f;
					while (Alpha > 0) {
						Alpha -= Time.deltaTime * 0.45f;
						Countdowns[i].color = new Color(Countdowns[i].color.r, Countdowns[i].color.g, Countdowns[i].color.b, Alpha);
						yield return null;
					}
					Countdowns[i].gameObject.SetActive(false);
				}
				Menus.EffectsSource.PlayOneShot(BeepHigh, 0.7f);
				Guns.AllowOpponentFire = true;
				
				StartCoroutine("RunGame");
			}
			
			// Firing and reloading are enabled for practice as well as matches, after any
			// countdown.
			Guns.AllowFireReload = true;
			Menu.Show("Crosshair");
			Menu.Show("Reload");
			
			// The disclaimer repeats every time until ButtonWasPressed saves the agreement for the
			// "Disclaimer" instance.
			if (Saver.GetBoolean("Disclaimer") == false) Menu.Popup1(Loc.L("Warning"), Loc.L("Disclaimer"), "Disclaimer", Loc.L("Agree"));
		}
	}
	
	/// <summary>
	/// Once a second, makes the store video button opaque when Menu.CachedVideo reports true and
	/// dims it to 0.2 otherwise. ButtonWasPressed only plays the video at an alpha of exactly 1.
	/// </summary>
	public virtual IEnumerator Tick() {
		while (true) {
			if (Menu.CachedVideo()) StoreVideo.color = new Color(StoreVideo.color.r, StoreVideo.color.g, StoreVideo.color.b, 1.0f);
			else StoreVideo.color = new Color(StoreVideo.color.r, StoreVideo.color.g, StoreVideo.color.b, 0.2f);
			yield return new WaitForSeconds(1);
		}
	}
	
	/// <summary>
	/// Runs a 40-second clock from StartTime. With 12.345 s left, seconds is 12 and fraction 34, so
	/// the display reads "12.34". Once the time goes negative it shows "0.00", starts GameOver and
	/// ends. GunsHit stops it by name if the targets run out first.
	/// </summary>
	public virtual IEnumerator RunGame () {
		if (Menus.IsSim == true) StartCoroutine ("SimMatch");
		LastFire = Time.time;
		float TimeRemaining = 0;
		float StartTime = Time.time;
		while (true) {
			TimeRemaining = 40 + StartTime - Time.time;
			int seconds = (int)(TimeRemaining % 60);
			int fraction = (int)(TimeRemaining * 100) % 100;
			if (TimeRemaining < 0) {
				TimerFont.text = "0.00";
				StartCoroutine (GameOver ()); // Game Over
				yield break;
			}
			TimerFont.text = string.Format("{0:0}.{1:00}", seconds, fraction);
			yield return null;
		}
	}
	
	/// <summary>
	/// Replays the opponent's recorded shots. The string is split on ",," into chunks of
	/// "delay,x,y,z", and each one waits the delay and then fires at "x,y,z", the same format
	/// GunsFired writes. After one full pass it loops from the second chunk until GameOver stops
	/// it.
	/// </summary>
	public virtual IEnumerator SimMatch () {
		var ActionChunks = System.Text.RegularExpressions.Regex.Split(Menus.MatchActionOpp, ",,");
		for (int i = 0; i < ActionChunks.Length; i++) {
			var Action = ActionChunks[i].Split(',');
			// Invariant culture lets the leading-dot delays that GunsFired writes, such as ".5",
			// parse the same on every locale.
			yield return new WaitForSeconds(float.Parse(Action[0], CultureInfo.InvariantCulture));
			StartCoroutine (((Guns)GetComponent(typeof(Guns))).OpponentFire(Action[1] + "," + Action[2] + "," + Action[3]));
		}
		while (true) {
			for (int i = 1; i < ActionChunks.Length; i++) {
				var Action = ActionChunks[i].Split(',');
				yield return new WaitForSeconds(float.Parse(Action[0], CultureInfo.InvariantCulture));
				StartCoroutine (((Guns)GetComponent(typeof(Guns))).OpponentFire(Action[1] + "," + Action[2] + "," + Action[3]));
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Ends a match: swaps in the game-over panels and reports data. It also stops the simulated
	/// opponent and awards victory stats and experience, then stays alive to handle a one-time
	/// share.
	/// </summary>
	public virtual IEnumerator GameOver () {
	
		Menu.Hide("ALL");
		Menu.Show("GameOver");
		Menu.Show("GameOverShare");
		Menus.GameEnded = true;
		StartCoroutine(Menu.ReportYourSimData());
		
		((GUITexture)Menu.Get("GameOverRematch").GetComponent(typeof(GUITexture))).color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
		((GUIText)Menu.Get("GameOverRematchText").GetComponent(typeof(GUIText))).material.color = ((GUIText)Menu.Get("GameOverQuitText").GetComponent(typeof(GUIText))).material.color;
		((GUIText)Menu.Get("GameOverSpeech").GetComponent(typeof(GUIText))).text = "...";
		((GUIText)Menu.Get("GameOverNames").GetComponent(typeof(GUIText))).text = Menus.OpponentName + "\n" + Menus.PlayerName;
		((GUIText)Menu.Get("GameOverScores").GetComponent(typeof(GUIText))).text = ScoreOpp + "\n" + ScoreYou;
		
		StartCoroutine(Menu.Fade (0.25f));
		
		StopCoroutine ("SimMatch");
		if (ScoreYou > ScoreOpp) { // Victory
			Menu.Show("GameOverVictory");
			Menus.HighScore("highScore", ScoreYou);
			
			// Track some shit
			Menus.Score("totalWins");
			var Wins = Saver.GetInt("totalWins");
			// Achievement progress is passed as a percentage of each threshold. 7 wins gives 70,
			// 14 and 1.75 against 10, 50 and 400.
			Menu.Achievement("wins1", Wins * 1f / 10 * 100);
			Menu.Achievement("wins2", Wins * 1f / 50 * 100);
			Menu.Achievement("wins3", Wins * 1f / 400 * 100);
			
			if (Menus.IsRematch) {
				Saver.Set("RematchWins", Saver.GetInt("RematchWins") + 1);
				var Rematches = Saver.GetInt("RematchWins");
				Menu.Achievement("rematchWins1", Rematches * 1f / 2 * 100);
				Menu.Achievement("rematchWins2", Rematches * 1f / 10 * 100);
				Menu.Achievement("rematchWins3", Rematches * 1f / 50 * 100);
			}
			
			if (!Menus.IsSim && Menus.IsFriendMatch) {
				Menus.Score("friendWins");
				var FriendWins = Saver.GetInt("friendWins");
				Menu.Achievement("beatFriend1", FriendWins * 1f / 1 * 100);
				Menu.Achievement("beatFriend2", FriendWins * 1f / 10 * 100);
				Menu.Achievement("beatFriend3", FriendWins * 1f / 50 * 100);
			}
		}
		else if (ScoreYou == ScoreOpp) Menu.Show("GameOverDraw"); // Draw
		else Menu.Show("GameOverDefeat"); // Defeat
		
		// Exp
		var PerformanceBonus = (int)(ScoreYou * 2.2f);
		int AccuracyBonus;
		if (Makes + Misses > 0) AccuracyBonus = (int)((Makes * 1f / (Makes + Misses)) * 100);
		else AccuracyBonus = 0;
		var FriendBonus = (Saver.GetInt("Friends") - Menus.OpponentFriends) * 100;
		FriendBonus = Mathf.Clamp(FriendBonus, 0, 1000);
		Menu.AddExperience(PerformanceBonus + AccuracyBonus + FriendBonus);
		((GUIText)Menu.Get("GameOverStatValues").GetComponent(typeof(GUIText))).text = PerformanceBonus + "\n" + AccuracyBonus + "\n" + FriendBonus + "\n";
		((GUIText)Menu.Get("GameOverStatExplanation").GetComponent(typeof(GUIText))).text = "(" + Loc.L("YOU") + ": " + Saver.GetInt("Friends") + " - " + Loc.L("OPP") + ": " + Menus.OpponentFriends + " ) x 100";
		((GUIText)Menu.Get("GameOverLevel").GetComponent(typeof(GUIText))).text = Menu.Level() + "";
		// The level bar fills 89.5 pixels (times Settings.Scale) at full progress.
		var LevelPixels = Menu.Progress() * 89.5f * Settings.Scale;
		Rect LevelFill = ((GUITexture)Menu.Get("GameOverLevelFill").GetComponent(typeof(GUITexture))).pixelInset;
		LevelFill.width = LevelPixels;
		((GUITexture)Menu.Get("GameOverLevelFill").GetComponent(typeof(GUITexture))).pixelInset = LevelFill;

		StartCoroutine(Menu.RematchProcessBegan ());
		
		// The first tap on either share button doubles the displayed bonuses. It then adds half of
		// the doubled sum, which is the original amount again; in the example above that is
		// another 425.
		bool HasShared = false;
		
		while (true) {
			
			// GameOverShare
			if (HasShared == false) {
				if (Menus.SelectedButton == "GameOverShareTwitter" || Menus.SelectedButton == "GameOverShareFacebook") {
					HasShared = true;
					Menu.Hide("GameOverShare");
					if (Menus.SelectedButton == "GameOverShareFacebook") Menu.ShareFacebook("http://evbebex.com/" + App.EvbebexURL + "/");
					else if (Menus.SelectedButton == "GameOverShareTwitter") Menu.ShareTwitter("I scored " + ScoreYou + " in Gun Fiend: the augmented reality gun collecting app for iOS and Android! http://evbebex.com/" + App.EvbebexURL + "/");
					
					PerformanceBonus *= 2;
					AccuracyBonus *= 2;
					FriendBonus *= 2;
					
					Menu.AddExperience((PerformanceBonus + AccuracyBonus + FriendBonus) / 2);
					((GUIText)Menu.Get("GameOverStatValues").GetComponent(typeof(GUIText))).text = PerformanceBonus + "\n" + AccuracyBonus + "\n" + FriendBonus + "\n";
					((GUIText)Menu.Get("GameOverLevel").GetComponent(typeof(GUIText))).text = Menu.Level() + "";
					var Pixels = Menu.Progress() * 89.5f * Settings.Scale;
					Rect SharedFill = ((GUITexture)Menu.Get("GameOverLevelFill").GetComponent(typeof(GUITexture))).pixelInset;
					SharedFill.width = Pixels;
					((GUITexture)Menu.Get("GameOverLevelFill").GetComponent(typeof(GUITexture))).pixelInset = SharedFill;
				}
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Returns the equipped display gun's shared material to the grey unequipped look and clears
	/// the player's score and hit counters.
	/// </summary>
	public virtual void ResetVariables () {
	
		if (Guns.CurrentGun >= 0) {
			GunsStationary[Guns.CurrentGun].GetComponent<Renderer>().sharedMaterial.color = new Color(0.5f, 0.5f, 0.5f);
			GunsStationary[Guns.CurrentGun].GetComponent<Renderer>().sharedMaterial.SetColor("_SpecColor", new Color(0.5f, 0.5f, 0.5f));
		}
		
		Makes = 0;
		Misses = 0;
		ScoreYou = 0;
		ScoreOpp = 0;
		ScoreFontYou.text = "0";
		ScoreFontOpp.text = "0";
	}
	
	/// <summary>
	/// Flies the camera in from z -13 while easing x from 39 to 0 over about 10 seconds, using a
	/// double smoothstep. A first touch outside the tutorial stops the pan where it is. Both
	/// branches ease z upward but clamp it at 0.
	/// </summary>
	public virtual IEnumerator IntroSequence () {
		
		float Duration = 0;
		bool Start = true;
		transform.position = new Vector3(transform.position.x, transform.position.y, -13);
		bool HitAd = false;
		while (Duration <= 1) {
			if (Start == true && TutorialState == 0 && Menus.Touches.Length > 0 && Menus.Touches[0].phase == TouchPhase.Began) Start = false;
			Duration += Time.deltaTime / 10;
			
			if (Start == true) {
				transform.position = new Vector3(Mathf.Lerp (39, 0, Mathf.SmoothStep (0, 1, Mathf.SmoothStep (0, 1, Duration))), transform.position.y, transform.position.z);
				transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Clamp(Mathf.Lerp(transform.position.z, 1, Time.deltaTime * 0.3f), -999, 0));
			} else {
				transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Clamp(Mathf.Lerp(transform.position.z, 0.3f, Time.deltaTime * 2), -999, 0));
			}
			
			// During tutorial state 1 the first ad appears once, at 88% of the fly-in (about 8.8
			// s), and the welcome popup follows the fly-in.
			if (!HitAd && TutorialState == 1 && Duration > 0.88f) {
				HitAd = true;
				Menu.FirstAd();
			}
			
			yield return null;
		}
		if (TutorialState == 1) Menu.Popup(Loc.L("Welcome"), Loc.L("CheckinInstructions"));
	}
	
	/// <summary>
	/// Walks the first-run tutorial by polling TutorialState. FirstLaunch is saved false
	/// immediately, so a tutorial that is interrupted is not replayed on the next launch.
	/// </summary>
	public virtual IEnumerator RunTutorial () {
	
		Saver.Set("FirstLaunch", false);
		Saver.Save();
		
		while (TutorialState == 1) yield return null;
		yield return new WaitForSeconds(0.5f);
		
		Menu.Popup(Loc.L("Moving"), Loc.L("MovingInstructions"));
		
		var Tracker = Time.time;
		while (transform.position.x < 3.05f && Time.time - Tracker < 7) yield return null;
		
		transform.position = new Vector3(3.05f, transform.position.y, transform.position.z);
		CameraInc = 0;
		
		Menu.Popup(Loc.L("GettingGuns"), Loc.L("GettingInstructions"));
		var OriginalMat = Lockers[0].GetComponent<Renderer>().sharedMaterial;
		bool Alternate = false;
		// The locker, and afterwards the gun, alternate between FlashMat and the original every
		// 0.25 s (a 0.5 s blink) until Update advances the state.
		while (TutorialState == 2) {
			Alternate = !Alternate;
			if (!Alternate) Lockers[0].GetComponent<Renderer>().sharedMaterial = FlashMat;
			else Lockers[0].GetComponent<Renderer>().sharedMaterial = OriginalMat;
			yield return new WaitForSeconds(0.25f);
		}
		Lockers[0].GetComponent<Renderer>().sharedMaterial = OriginalMat;
		
		Menu.Popup(Loc.L("Equipping"), Loc.L("EquippingInstructions"));
		OriginalMat = GunsStationary[0].GetComponent<Renderer>().sharedMaterial;
		while (TutorialState == 3) {
			Alternate = !Alternate;
			if (!Alternate) GunsStationary[0].GetComponent<Renderer>().sharedMaterial = FlashMat;
			else GunsStationary[0].GetComponent<Renderer>().sharedMaterial = OriginalMat;
			yield return new WaitForSeconds(0.25f);
		}
		yield return null;
		
		GunsStationary[0].GetComponent<Renderer>().sharedMaterial = OriginalMat;
		GunsStationary[0].GetComponent<Renderer>().sharedMaterial.shader = SpecularShader;
		// After the tutorial the first gun's material becomes Mat with the specular shader, as
		// SwapGun would leave it.
		Mat = GunsStationary[0].GetComponent<Renderer>().sharedMaterial;
		
		Mat.shader = SpecularShader;
		FlashMat.shader = Shader.Find("Mobile/Vertex Colored Simple");
		
		Menu.Popup(Loc.L("FirstUnlock"), Loc.L("FirstUnlockInstructions"));
		
		TutorialState = 0;
		FirstLaunch = false;
		StartCoroutine("FlashSign");
		
		Saver.Save();
	}
	
	/// <summary>
	/// Restores the previous display gun: it is shown again with the bumped shader and unequipped.
	/// The new one is then equipped, its display copy hidden, and its shared material becomes Mat
	/// with the specular shader. CurrentGun is read after Guns.Equip, so it must reflect the new
	/// index.
	/// </summary>
	public virtual void SwapGun (int LockerIndex) {
		
		if (Guns.CurrentGun >= 0) {
			GunsStationary[Guns.CurrentGun].GetComponent<Renderer>().enabled = true;
			GunsStationary[Guns.CurrentGun].GetComponent<Renderer>().sharedMaterial.shader = BumpedShader;
			Guns.Unequip();
		}
		
		Menus.EffectsSource.PlayOneShot(Retrieve, 1);
		Guns.Equip(LockerIndex);
		
		GunsStationary[Guns.CurrentGun].GetComponent<Renderer>().enabled = false;
		Mat = GunsStationary[Guns.CurrentGun].GetComponent<Renderer>().sharedMaterial;
		Mat.shader = SpecularShader;
		
		if (GoldenRevolver == true && Guns.CurrentGun == 0) Mat.color = new Color(1, 1, 0);
		
	}
	
	/// <summary>
	/// Amount is in hours. Both the session reference and the saved check-in move earlier by
	/// Amount*3600 seconds, so the countdown shortens now and after a restart. For example, 2 hours
	/// shortens it by 7200 s.
	/// </summary>
	public virtual void AddCurrency (int Amount) { // Checkin, ad, etc
		CheckInTime -= Amount * 60 * 60;
		Saver.Set("LastCheckIn", Saver.GetDate("LastCheckIn").AddSeconds(-Amount * 60 * 60).ToString());
		Saver.Save();
	}
	
	
	// Stats and Bullet functions
	public virtual void GunsFired (Vector3 Destination) {
	
		Saver.Set("ShotsFired", Saver.GetInt("ShotsFired") + 1);
	
		if (Menus.MatchAction != string.Empty) Menus.AppendMatchAction(",,");
		
		// Coordinates are rounded to 0.1 and whole values lose the decimal. 3.04 becomes "3" and
		// 3.26 becomes "3.3".
		var X = (Mathf.Round(Destination.x * 10) / 10).ToString("F1", CultureInfo.InvariantCulture);
		var Y = (Mathf.Round(Destination.y * 10) / 10).ToString("F1", CultureInfo.InvariantCulture);
		var Z = (Mathf.Round(Destination.z * 10) / 10).ToString("F1", CultureInfo.InvariantCulture);
		
		if (Mathf.Round(Destination.x * 10) / 10 == Mathf.Round(Destination.x)) X = Mathf.Round(Destination.x).ToString("F0", CultureInfo.InvariantCulture);
		if (Mathf.Round(Destination.y * 10) / 10 == Mathf.Round(Destination.y)) Y = Mathf.Round(Destination.y).ToString("F0", CultureInfo.InvariantCulture);
		if (Mathf.Round(Destination.z * 10) / 10 == Mathf.Round(Destination.z)) Z = Mathf.Round(Destination.z).ToString("F0", CultureInfo.InvariantCulture);
		
		var Ending = X + "," + Y + "," + Z;
		var Interval = (Time.time - LastFire).ToString("F2", CultureInfo.InvariantCulture);
		// The interval keeps two decimals unless one is enough, then drops a leading zero. 0.50 s
		// becomes ".5" and 1.234 s becomes "1.23".
		if (Mathf.Round((Time.time - LastFire) * 10)/10 == Mathf.Round((Time.time - LastFire) * 100)/100) Interval = (Time.time - LastFire).ToString("F1", CultureInfo.InvariantCulture);
		if (Interval.Substring(0, 1) == "0") Interval = Interval.Substring(1, Interval.Length - 1);
		Menus.AppendMatchAction(Interval + "," + Ending);
		
		LastFire = Time.time;
	}
	
	/// <summary>
	/// Every bullet counts as a make or a miss for its shooter, whether or not it hit a target.
	/// Only colliders on layer 12 go on to shatter, score and count down TargetsLeft.
	/// </summary>
	public virtual void GunsHit (BulletInfo Bullet) {
		GameObject Victim = null;
		if (Bullet.RayHit.collider != null) Victim = Bullet.RayHit.collider.gameObject;
		
		// Stats
		if (Bullet.RayHit.collider == null) {
			if (Bullet.WasYou == true) Misses++;
			else MissesOpp++;
		} else {
			if (Bullet.WasYou == true) Makes++;
			else MakesOpp++;
		}
		
		// Target hit
		if (Bullet.RayHit.collider == null) return;
		if (Victim.layer != 12) return;
		
		Victim.SetActive(false);
		
		// Shatter
		Transform TheShard = Instantiate(PlateShatter, Victim.transform.position, Quaternion.identity).transform;
		// The shatter scales with the target relative to 0.24, so a target of x scale 0.48 gets a
		// shatter twice as large.
		TheShard.localScale = new Vector3(1,1,1) * Victim.transform.localScale.x / 0.24f;
		
		foreach (Transform Shard in TheShard) { // Glass shards
			Shard.localScale = new Vector3(0.12f, 0.12f, 0.12f) * UnityEngine.Random.Range(0.03f,0.17f);
			Shard.GetComponent<Rigidbody>().angularVelocity = new Vector3(UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-20,20), UnityEngine.Random.Range(8,14));
			Shard.GetComponent<Rigidbody>().velocity = new Vector3(UnityEngine.Random.Range(-10,10),UnityEngine.Random.Range(0,5),UnityEngine.Random.Range(-10,10));
			Shard.gameObject.GetComponent<Renderer>().sharedMaterial = TargetMaterials[int.Parse(Victim.name) - 1];
			// Shards are deactivated after 2 seconds, not destroyed.
			StartCoroutine(DestroyShatterPieces(Shard));
		}
		
		TargetsLeft--;
		
		// The victim's name is its point value. Opponent hits are scored here only in simulation.
		if (Bullet.WasYou == true) YouScore(int.Parse(Victim.name));
		else if (Menus.IsSim) OpponentScore(Victim.name); // Online games work with another call to OpponentScore()
		
		if (TargetsLeft == 0 && !Menus.GameEnded) {
			StopCoroutine ("RunGame");
			StartCoroutine(GameOver()); // Game Over
		}
	}
	
	public virtual IEnumerator DestroyShatterPieces (Transform Piece) {
		yield return new WaitForSeconds(2);
		Piece.gameObject.SetActive(false);
	}
	
	// Locker Functions
	public virtual bool CheckLockedStatus (int LockerIndex) {
		// Group 1 is Pocket Pistols 0-4
		if (LockerIndex < 5) {
			if (Guns.AllGuns[LockerIndex].Requirement <= Days) {
				PocketPistolsUnlocked++;
				return true;
			}
		}
		// Group 2 - Handguns 5 - 11
		else if (LockerIndex < 12) {
			if (Guns.AllGuns[LockerIndex].Requirement <= Days) {
				HandgunsUnlocked++;
				return true;
			}
		}
		// Group 3 - Specials 12 - 13
		else if (LockerIndex < 14) {
			if (LockerIndex == 12 && Guns.AllGuns[12].Requirement <= Shares) {
				SpecialsUnlocked++;
				return true;
			} else if (LockerIndex == 13 && Guns.AllGuns[13].Requirement <= Saver.GetInt("Friends")) {
				SpecialsUnlocked++;
				return true;
			}
		}
		// Group 4 - Rifles 14 - 22
		else if (LockerIndex < 23) {
			if (Guns.AllGuns[LockerIndex].Requirement <= Days) {
				RiflesUnlocked++;
				return true;
			}
		}
		// Group 5 - Super Rifles 23 - 28
		else if (LockerIndex < 29) {
			if (Guns.AllGuns[LockerIndex].Requirement <= Days) {
				SuperRiflesUnlocked++;
				return true;
			}
		}
		// Group 6 - Arms of God 29 - 30
		else {
			if (Guns.AllGuns[LockerIndex].Requirement <= Days) {
				ArmsOfGodUnlocked++;
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Counters are zeroed first so the loop counts each locker once. Every unlocked locker has its
	/// Door/Lock child hidden.
	/// </summary>
	public virtual void UnlockLockers () {
		
		PocketPistolsUnlocked = 0;
		HandgunsUnlocked = 0;
		SpecialsUnlocked = 0;
		RiflesUnlocked = 0;
		SuperRiflesUnlocked = 0;
		ArmsOfGodUnlocked = 0;
		
		for (int i = 0; i < Lockers.Length; i++) if (CheckLockedStatus(i) == true) Lockers[i].transform.Find("Door/Lock").gameObject.SetActive(false);
		
		// The totals are fixed at 5, 7, 2, 9, 6 and 2, which add up to 31.
		TypePocketPistolText.text = Loc.L("Pocket Pistols") + ":  " + PocketPistolsUnlocked + "/5";
		TypeHandgunsText.text = Loc.L("Handguns") + ":  " + HandgunsUnlocked + "/7";
		TypeSpecialsText.text = Loc.L("Specials") + ":  " + SpecialsUnlocked + "/2";
		TypeRiflesText.text = Loc.L("Rifles") + ":  " + RiflesUnlocked + "/9";
		TypeSuperRiflesText.text = Loc.L("Heavy Rifles") + ":  " + SuperRiflesUnlocked + "/6";
		TypeArmsOfGodText.text = Loc.L("Arms of God") + ":  " + ArmsOfGodUnlocked + "/2";
		
		Menu.Achievement("pocketPistolMaster", PocketPistolsUnlocked/5f*100);
		Menu.Achievement("handgunMaster", HandgunsUnlocked/7f*100);
		Menu.Achievement("specialMaster", SpecialsUnlocked/2f*100);
		Menu.Achievement("rifleMaster", RiflesUnlocked/9f*100);
		Menu.Achievement("heavyRifleMaster", SuperRiflesUnlocked/6f*100);
		Menu.Achievement("godlyMaster", ArmsOfGodUnlocked/2f*100);
		// Perfection is the unlocked count over all guns, so 10 of 31 gives about 32.3.
		Menu.Achievement("perfection", (PocketPistolsUnlocked+HandgunsUnlocked+SpecialsUnlocked+RiflesUnlocked+SuperRiflesUnlocked+ArmsOfGodUnlocked)*1f/Guns.AllGuns.Length*100);

	}
	
	/// <summary>
	/// The door eases toward 90 degrees at 5 per second from 0, whatever its current angle, and
	/// stops past 89, after roughly 0.9 s. OpenLockerRight mirrors this toward -90.
	/// </summary>
	public virtual IEnumerator OpenLockerLeft (Transform TheDoor) {
		float Rotation = 0;
		while (Rotation < 89) {
			Rotation = Mathf.Lerp(Rotation, 90, 5 * Time.deltaTime);
			TheDoor.transform.localEulerAngles = new Vector3(0, Rotation, 0);
			yield return null;
		}
	}
	
	public virtual IEnumerator OpenLockerRight (Transform TheDoor) {
		float Rotation = 0;
		while (Rotation > -89) {
			Rotation = Mathf.Lerp(Rotation, -90, 5 * Time.deltaTime);
			TheDoor.transform.localEulerAngles = new Vector3(0, Rotation, 0);
			yield return null;
		}
	}
	
	/// <summary>
	/// Every 0.1 s a ray is cast forward (+z) from the camera. Labels only change when the hit
	/// collider changes: they are hidden when nothing is hit and left untouched for layers 10 and
	/// 11.
	/// </summary>
	public virtual IEnumerator LockerHoverCheck () {
		
		RaycastHit LockerRayHit = new RaycastHit();
		Collider HitCollider = null;
		Collider LastHitCollider = null;
		int LockerIndex = 0;
		
		while (true) {
			if (Physics.Raycast(transform.position, new Vector3 (0, 0, 10), out LockerRayHit)) HitCollider = LockerRayHit.collider;
			else HitCollider = null;
			
			if (HitCollider != LastHitCollider) {
				if (HitCollider == null) {
					GunName.GetComponent<Renderer>().enabled = false;
					GunStats.GetComponent<Renderer>().enabled = false;
				} else if (HitCollider.gameObject.layer != 10 && HitCollider.gameObject.layer != 11) {
					LockerIndex = int.Parse(HitCollider.gameObject.name);
					GunName.GetComponent<Renderer>().enabled = true;
					GunStats.GetComponent<Renderer>().enabled = true;

					GunName.transform.position = new Vector3(LockerRayHit.transform.position.x, GunName.transform.position.y, GunName.transform.position.z);
					GunStats.transform.position = new Vector3(LockerRayHit.transform.position.x, GunStats.transform.position.y, GunStats.transform.position.z);
					
					// The label height depends on the locker group, so it matches the locker size.
					if (LockerIndex < 5) {
						GunName.transform.localPosition = new Vector3(GunName.transform.localPosition.x, -0.77f, GunName.transform.localPosition.z);
						GunStats.transform.localPosition = new Vector3(GunStats.transform.localPosition.x, -0.956f, GunStats.transform.localPosition.z);
					} else if (LockerIndex < 23) {
						GunName.transform.localPosition = new Vector3(GunName.transform.localPosition.x, -0.69f, GunName.transform.localPosition.z);
						GunStats.transform.localPosition = new Vector3(GunStats.transform.localPosition.x, -0.876f, GunStats.transform.localPosition.z);
					} else {
						GunName.transform.localPosition = new Vector3(GunName.transform.localPosition.x, -0.65f, GunName.transform.localPosition.z);
						GunStats.transform.localPosition = new Vector3(GunStats.transform.localPosition.x, -0.836f, GunStats.transform.localPosition.z);
					}
					
					if (CheckLockedStatus(LockerIndex) == true) {
						GunName.text = Guns.AllGuns[LockerIndex].Name;
						GunName.gameObject.GetComponent<Renderer>().sharedMaterial.color = new Color(1,1,1,0.57f);
					} else {
						if (LockerIndex == 12) GunName.text = Guns.AllGuns[LockerIndex].Requirement + " " + Loc.L("Shares").ToUpper();
						else if (LockerIndex == 13) GunName.text = Guns.AllGuns[LockerIndex].Requirement + " " + Loc.L("Friends").ToUpper();
						else GunName.text = Loc.L("Day") + " " + Guns.AllGuns[LockerIndex].Requirement;
						GunName.gameObject.GetComponent<Renderer>().sharedMaterial.color = new Color(1,0.29f,0.29f,0.57f); // Red
					}
					// Accuracy is stored as a fraction, so 0.85 is shown as 85%.
					GunStats.text = Loc.L("Ammo") + ": " + Guns.AllGuns[LockerIndex].MaxAmmo + "\n" + Loc.L("ACCURACY") + ": " + (Guns.AllGuns[LockerIndex].Accuracy * 100) + "%";
				}
			}
			
			LastHitCollider = HitCollider;
			yield return new WaitForSeconds (0.1f);
		}
	}
	
	/// <summary>
	/// Waits 5 to 19 whole seconds, then flickers. Each loop continues with a 5 in 6 chance, so a
	/// burst averages five off-on flickers of 0.03 to 0.1 s each.
	/// </summary>
	public virtual IEnumerator FlashSign () {
		while (true) {
			yield return new WaitForSeconds (UnityEngine.Random.Range(5,20));
			while (UnityEngine.Random.Range(0, 6) < 5) {
				SignWarpMat.mainTexture = FlashOff;
				yield return new WaitForSeconds (UnityEngine.Random.Range(0.03f, 0.1f));
				SignWarpMat.mainTexture = FlashOn;
				yield return new WaitForSeconds (UnityEngine.Random.Range(0.03f, 0.1f));
			}
		}
	}
	
	// Scoring Functions
	public virtual void YouScore (int Points) {
		
		// In online mode 1 the points are also sent through Menus to the other player's
		// OpponentScore.
		if (Menus.GameMode == 1 && !Menus.IsSim) Menus.GameCenterSend("Camera", "OpponentScore", Points.ToString(), true);
	
		// A negative value is dropped only while the score is exactly 0.
		if (ScoreYou == 0 && Points < 0) return;

		ScoreYou += Points;
		ScoreFontYou.text = ScoreYou + "";
		
		var Extra1 = UnityEngine.Random.Range(0 ,20);
		var Extra2 = UnityEngine.Random.Range(0 ,20);
		// Checksum : Points + (Extra1 + 2)^2 * (Extra2 + 3)^2
		var Checksum = (int)(Points + Mathf.Pow(Extra1 + 2, 2) * Mathf.Pow(Extra2 + 3, 2));
		
		// Floating points are only shown outside the locker room.
		if (Menus.GameMode != 0) StartCoroutine (Guns.ShowPoints(Points));
	}
	
	// Both sim and online match support
	public virtual void OpponentScore (string message) {
		// The message must be an integer string, otherwise int.Parse throws.
		ScoreOpp += int.Parse (message);
		ScoreFontOpp.text = ScoreOpp + "";
	}
	
	// Central Messages
	public virtual void ShareCompleted () {
		// The increment goes through Saver and is read back, so the field and the stored value
		// agree before lockers are rechecked.
		Saver.Set("Shares", Shares + 1);
		Shares = Saver.GetInt("Shares");
		UnlockLockers();
	}
	
	public virtual void AchievementCompleted (AchievementClass TheAchievement) {
		Menu.AddExperience(TheAchievement.Value);
	}
	
	/// <summary>
	/// The level shown is read from Menu.Level() rather than from the argument.
	/// </summary>
	public virtual void GainedLevel (int Level) {
		Menus.HighScore("level", Menu.Level());
		Menu.Popup(Loc.L("Congratulations"), Loc.L("GainedLevel"));
	}
	
	/// <summary>
	/// Check-ins open 86400 s after the last one. SecondsElapsed is the wall-clock part before
	/// CheckInTime, and SinceCheckIn is the session part. A check-in 20 h before launch, 30 minutes
	/// into the session, leaves 86400-72000-1800 = 12600 s, shown as "03:30:00".
	/// </summary>
	public virtual IEnumerator RunCounter () {
	
		while (true) {
			var SinceCheckIn = Time.time - CheckInTime;
			SecondsRemaining = (86400 - SecondsElapsed) - SinceCheckIn;
			SecondsRemaining = Mathf.Clamp(SecondsRemaining, 0, 99999999);
			if (SecondsRemaining == 0) {
				if (!IsCheckingIn) DayCountdownText.text = Loc.L("Tap to check in").ToUpper();
				else DayCountdownText.text = Loc.L("Verifying").ToUpper() + "...";
				// At zero the text blinks by toggling the renderer every 0.5 s.
				DayCountdownText.gameObject.GetComponent<Renderer>().enabled = !DayCountdownText.gameObject.GetComponent<Renderer>().enabled;
				yield return new WaitForSeconds(0.5f);
			} else {
				int hours = (int) (SecondsRemaining / 3600);
			 	int minutes = (int)((SecondsRemaining % 3600) / 60);
				int seconds = (int)((SecondsRemaining % 3600) % 60);
				DayCountdownText.text = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
				yield return new WaitForSeconds(1);
			}
		}
	}

	/// <summary>
	/// With no saved friend code, the server is asked with vcode -1. Its reply reaches
	/// CheckinSuccess, where code 4 stores the friend code, and failures are ignored.
	/// </summary>
	public virtual void InitializeCheckin () {
		if (Saver.Get("code") == string.Empty) {
			StartCoroutine(Menu.CallScript("Fiend/checkIn.php?tag=" + Settings.DeviceID + "&vcode=-1",
							CheckinSuccess, CheckinIgnore));
		} else {
			((GUIText)Menu.Get("FriendMyBoxCode").GetComponent(typeof(GUIText))).text = Saver.Get("code");
		}
	}

	public virtual void CheckinSuccess (string[] data) {
		if(data.Length == 0) {
			return;
		}
		// The reply codes are: 1 for a normal check-in, 2 for too early, 3 for several missed days
		// (data[1] is the new day count), and 4 for the friend code (data[1]) and friend total
		// (data[2]). An empty reply is ignored.
		int dataCode = Mathf.Abs(int.Parse(data[0])); //Always work ignoring sign.
		if (dataCode == 1) //we can checkin
		{
			CheckIn(0);
		} else if (dataCode == 2) //too early
		{
			CheckIn(2);
		} else if (dataCode == 3 && data.Length > 1) //we skipped a bunch of days
		{
			int missingCheckInsNumber = int.Parse(data[1]);
			MultipleCheckIn(missingCheckInsNumber);
		} else if (dataCode == 4 && data.Length > 1) //we have new friends!! wee!!!
		{
			Saver.Set("code", data[1]);
			AddedFriends(int.Parse(data[2]));
			((GUIText)Menu.Get("FriendMyBoxCode").GetComponent(typeof(GUIText))).text = Saver.Get("code");
		}
	}
	
	public virtual void CheckinFailure () {
		CheckIn(1);
	}

	public virtual void CheckinIgnore () {} //Do nothing.
	
	/// <summary>
	/// Status 0 records a successful check-in. It restarts the session reference, saves the current
	/// time (so SecondsElapsed becomes about 0), increments Days, then saves and rechecks lockers.
	/// Statuses 1 and 2 only show the server-error or too-soon popup.
	/// </summary>
	public virtual void CheckIn (int Status) {
		if (Status == 0) {
			CheckInTime = Time.time;
			Saver.Set("LastCheckIn", DateTime.Now.ToString());
			SecondsElapsed = (float)(DateTime.Now - Saver.GetDate("LastCheckIn")).TotalSeconds;
			DayCountdownText.GetComponent<Renderer>().enabled = true;
			Saver.Set("Days", Days + 1);
			Days = Saver.GetInt("Days");
			DayText.text = Loc.L("Day") + "  " + Days;
			Saver.Save();
			
			if (Days >= 2) Menu.Achievement("futureStar", 100);
			
			Menus.EffectsSource.PlayOneShot(NewDay, 0.7f);
			UnlockLockers();
		} else if (Status == 1) Menu.Popup(Loc.L("Error"), Loc.L("ServerError") + " " + Loc.L("TryLater"));
		else if (Status == 2) Menu.Popup(Loc.L("TooSoon"), Loc.L("TooSoonError") + " " + Loc.L("TryLater"));
		
		// Cleared on every status so RunCounter returns to the tap prompt.
		IsCheckingIn = false;
	
	}
	
	/// <summary>
	/// Like a normal check-in, but Days is set to the server's value rather than incremented.
	/// </summary>
	public virtual void MultipleCheckIn (int NewCurrentDay) {
		CheckInTime = Time.time;
		Saver.Set("LastCheckIn", DateTime.Now.ToString());
		SecondsElapsed = (float)(DateTime.Now - Saver.GetDate("LastCheckIn")).TotalSeconds;
		DayCountdownText.GetComponent<Renderer>().enabled = true;
		Saver.Set("Days", NewCurrentDay);
		Days = Saver.GetInt("Days");
		DayText.text = Loc.L("Day") + "  " + Days;
		
		if (Days >= 2) Menu.Achievement("futureStar", 100);
		
		UnlockLockers();
		IsCheckingIn = false;
	}
	
	public virtual void AddedFriends (int TotalFriends) {
		Saver.Set("Friends", TotalFriends);
		Menus.HighScore ("friends", TotalFriends);
		FriendText.text = TotalFriends + "";
		UnlockLockers();
	}

	public virtual void CreateNotification () {
	}

	public virtual void OnApplicationPause (bool pause) {
		if (pause == false) {
			// Recomputed on resume so that SecondsElapsed plus (Time.time - CheckInTime) equals
			// the wall-clock seconds since the saved check-in, keeping the countdown tied to the
			// clock.
			SecondsElapsed = (float)(DateTime.Now - Saver.GetDate("LastCheckIn")).TotalSeconds - Time.time + CheckInTime;
			DayCountdownText.GetComponent<Renderer>().enabled = true;
		}
	}

	public virtual void OnApplicationFocus (bool GainedFocus) {
		// The else belongs to the inner if, so with a camera it stops on losing focus and plays on
		// regaining it.
		if (HasCamera == true) if (GainedFocus == false) webCamTexture.Stop();
		else webCamTexture.Play();
	}

	public virtual void ShowStore () {
		Menu.Show("Store");
		// Owning the golden revolver dims the pro pack to 0.2 and hides its price.
		if (Saver.GetBoolean("GoldenRevolver") == false) {
			StoreProPack.color = new Color(StoreProPack.color.r, StoreProPack.color.g, StoreProPack.color.b, 0.5f);
			StorePricePro.enabled = true;
		} else {
			StoreProPack.color = new Color(StoreProPack.color.r, StoreProPack.color.g, StoreProPack.color.b, 0.2f);
			StorePricePro.enabled = false;
		}
		
		// On that storefront, prices come from StoreController products through CustomPrice. Other
		// platforms ask Menu for each item's cost.
		if (Menus.AndroidStorefront() == AndroidStorefronts.Google) {
			StorePrice0.text = CustomPrice("days5managed");
			StorePrice1.text = CustomPrice("days75managed");
			StorePrice2.text = CustomPrice("days250managed");
			StorePricePro.text = CustomPrice("propackmanaged");
		} else {
			StorePrice0.text = Menu.PurchasableItemCost("days5");
			StorePrice1.text = Menu.PurchasableItemCost("days75");
			StorePrice2.text = Menu.PurchasableItemCost("days250");
			StorePricePro.text = Menu.PurchasableItemCost("proPack");
		}
	}
	
	/// <summary>
	/// Adds the app's product-id prefix to ItemID and returns that product's localized price, or an
	/// empty string when no product matches.
	/// </summary>
	public virtual string CustomPrice (string ItemID) {
		var TheFullID = "com.evbebex.guncollector." + ItemID;
		foreach(Product TheProduct in Menus.StoreController.products.all) {
			if (TheProduct.definition.id == TheFullID) return TheProduct.metadata.localizedPriceString;
		}
		return string.Empty;
	}
	
	public virtual IEnumerator RanVid () {
		// Fetches the next incentivized ad 2 seconds after one is shown.
		yield return new WaitForSeconds(2);
		Heyzap.HZIncentivizedAd.Fetch();
	}
	
	/// <summary>
	/// A completed video posts a 2-hour credit to the server with vcode equal to the check-in code
	/// times 7200. For an ID of length 16 that is 6732*7200 = 48470400. Locally the saved check-in
	/// moves 2 hours earlier and SecondsElapsed is recomputed the same way as on resume.
	/// </summary>
	public virtual void FinishedRewardedVideo (bool DidComplete) {
		if (DidComplete) {
			WWWForm Form = new WWWForm();
			Form.AddField ("tag", Settings.DeviceID);
			Form.AddField ("adj", 2 * 60 * 60);
			int Value = (Settings.DeviceID.Length + 2) * (Settings.DeviceID.Length + 6) * (Settings.DeviceID.Length + 1) * 60 * 60 * 2;
			Form.AddField ("vcode", Value.ToString());
			var GetItCredited = new WWW(Settings.Server + "Fiend/veckIn.php", Form);
			Saver.Set("LastCheckIn", Saver.GetDate("LastCheckIn").AddHours(-2).ToString());
			SecondsElapsed = (float)(DateTime.Now - Saver.GetDate("LastCheckIn")).TotalSeconds - Time.time + CheckInTime;
			Saver.Save();
			
			// You have +2 hours to check in!
		}
	}

	public virtual void CompletePurchase (string message) {
		
		// Day packs add 5, 75 or 250 days to Days. The pro pack adds 365 days and sets the golden
		// revolver, with Friends and Shares set to 10. Days 3 plus the 75 pack gives 78.
		var Amount = 0;
		if (message == "days5" || message == "com.evbebex.guncollector.days5managed") Amount = 5;
		if (message == "days75" || message == "com.evbebex.guncollector.days75managed") Amount = 75;
		else if (message == "days250" || message == "com.evbebex.guncollector.days250managed") Amount = 250;
		else if (message == "proPack" || message == "propack" || message == "com.evbebex.guncollector.propackmanaged") {
			Amount = 365;
			GoldenRevolver = true;
			// Mat must already be set if gun 0 is equipped, because the yellow tint is applied to
			// it immediately.
			if (GoldenRevolver == true && Guns.CurrentGun == 0) Mat.color = new Color(1, 1, 0);
			Saver.Set("Friends", 10);
			FriendText.text = Saver.Get("Friends");
			Saver.Set("Shares", 10);
			Shares = Saver.GetInt("Shares");
			Saver.Set("GoldenRevolver", true);
			ShowStore();
		}
		Saver.Set("Days", Days + Amount);
		Days = Saver.GetInt("Days");
		DayText.text = Loc.L("Day") + "  " + Days;
		if (Days >= 2) Menu.Achievement("futureStar", 100);
		UnlockLockers();
		Saver.Save();
	}
	
	/// <summary>
	/// Routes named button presses. Store overlays buy through StoreController on that storefront,
	/// holding ads first, and through Menu.Purchase elsewhere. The popup buttons act on
	/// Menus.PopupInstance, the tag set when the popup opened.
	/// </summary>
	public virtual void ButtonWasPressed (string TheName) {
		if (TheName == "StoreOverlay0") {
			if (Menus.AndroidStorefront() == AndroidStorefronts.Google) {
				StartCoroutine(Menu.AdHold());
				Menu.BeginTransaction();
				Menus.StoreController.InitiatePurchase("com.evbebex.guncollector.days5managed");
			} else Menu.Purchase("days5");
		} else if (TheName == "StoreOverlay1") {
			if (Menus.AndroidStorefront() == AndroidStorefronts.Google) {
				StartCoroutine(Menu.AdHold());
				Menu.BeginTransaction();
				Menus.StoreController.InitiatePurchase("com.evbebex.guncollector.days75managed");
			} else Menu.Purchase("days75");
		} else if (TheName == "StoreOverlay2") {
			if (Menus.AndroidStorefront() == AndroidStorefronts.Google) {
				StartCoroutine(Menu.AdHold());
				Menu.BeginTransaction();
				Menus.StoreController.InitiatePurchase("com.evbebex.guncollector.days250managed");
			} else Menu.Purchase("days250");
		} else if (TheName == "StoreProPack" && Saver.GetBoolean("GoldenRevolver") == false) {
			if (Menus.AndroidStorefront() == AndroidStorefronts.Google) {
				StartCoroutine(Menu.AdHold());
				Menu.BeginTransaction();
				Menus.StoreController.InitiatePurchase("com.evbebex.guncollector.propackmanaged");
			} else Menu.Purchase("propack");
		} else if (TheName == "StoreRestore") Menu.Restore();
		else if (TheName == "StoreVideo") {
			// The video only plays when Tick has made the button fully opaque.
			if (StoreVideo.color.a == 1) {
				Saver.Save();
				Menu.RunVideo ();
				ShowStore();
				StartCoroutine(RanVid());
			}
		} else if (TheName == "PopupTwo1") {
			if (Menus.PopupInstance == "-1") ShowStore();
			else if (Menus.PopupInstance == "-2") Menu.Show ("Friend");
			else if (Menus.PopupInstance == "-9999") Guns.ToggleVibration(true);
			else if (Menus.PopupInstance == "Paused") StartCoroutine(Menu.LoadGame (0));
		} else if (TheName == "PopupTwo2") {
			if (Menus.PopupInstance == "-9999") Guns.ToggleVibration(false);
		} else if (TheName == "Popup1") {
			if (Menus.PopupInstance == "Disclaimer") {
				Saver.Set("Disclaimer", true);
				Saver.Save();
			}
		} else if (TheName == "PopupShareFacebook") Menu.ShareFacebook("http://evbebex.com/" + App.EvbebexURL + "/");
		else if (TheName == "PopupShareTwitter") Menu.ShareTwitter("I unlocked the " + Guns.AllGuns[int.Parse(Menus.PopupInstance)].Name + " in Gun Fiend: the augmented reality gun collecting app for iOS and Android! http://evbebex.com/" + App.EvbebexURL + "/");
		else if (TheName == "GameOverQuit") StartCoroutine(Menu.LoadGame(0));
		else if (TheName == "Pause") {
			Menus.EffectsSource.PlayOneShot(Back, 0.3f);
			Menu.Popup2(Loc.L("Paused"), Loc.L("PausedWaiting"), "Paused", Loc.L("Quit"), Loc.L("Resume"));
		}
		else if (TheName == "MatchQuick") {
			StartCoroutine(Menu.FindMatch(1));
			Menu.Hide("Match");
		}
		else if (TheName == "MatchInvite") {
			Menu.GameCenterInviteFriend(1);
			Menu.Hide("Match");
		}
		else if (TheName == "UserLeaderboards") Menu.ShowLeaderboards();
		else if (TheName == "UserAchievements") {
			((GUIText)Menu.Get("AchievementsCompletion").GetComponent(typeof(GUIText))).text = Loc.L("Completion").ToUpper() + ": " + Menus.Completion() + "%";
			for (int i = 0; i < App.Achievements.Length; i++) {
				// Achievements not yet reported locally show a blank icon. On iPhone, achievements
				// limited to the platform's game service are hidden while it is not authenticated.
				if (!App.Achievements[i].LocalReported) AchievementTextures[i].texture = (Texture2D)Resources.Load("AchievementsBlank" + Settings.Suffix);
				else AchievementTextures[i].texture = (Texture2D)Resources.Load("Achievements" + i + Settings.Suffix);
				int Progress = (int)App.Achievements[i].Progress;
				AchievementDescriptions[i].text = Progress + "%" + "\n" + Menu.BreakText(App.Achievements[i].Description, 20);
				if (App.Achievements[i].GameCenterOnly && !Menus.GameCenterAuthenticated() 
				&& Application.platform == RuntimePlatform.IPhonePlayer) {
					AchievementTextures[i].enabled = false;
					AchievementNames[i].enabled = false;
					AchievementDescriptions[i].enabled = false;
				}
			}
			Menu.Show("Achievements");
			Menu.Hide("User");
		}
	}
	
	/// <summary>
	/// The prefix is the gun index and the friend count separated by ",,,". Gun 4 with 7 friends
	/// gives "4,,,7".
	/// </summary>
	public virtual void MatchPrefixGenerate () {
		Menus.MatchPrefix = Guns.CurrentGun + ",,," + Saver.GetInt("Friends");
	}
	
	public virtual void MatchPrefixOpponent (UnityScript.Lang.Array OpponentPrefix) {
		if (Menus.GameMode == 0) { // Don't apply stats if online match
			// The opponent's gun index is clamped into the gun list before its fire sound is used.
			// Nothing equipped is replaced by gun 0, so Mat exists for the match.
			var TempGun = Mathf.Clamp(int.Parse((string)OpponentPrefix[0]), 0, Guns.AllGuns.Length - 1);
			Guns.OppGunSource.clip = Guns.AllGuns[TempGun].Fire;
			Menus.OpponentFriends = int.Parse((string)OpponentPrefix[1]);
			if (Guns.CurrentGun < 0) SwapGun(0);
			((GUIText)Menu.Get("NameFontOpp").GetComponent(typeof(GUIText))).text = Menus.OpponentName;
		}
	}
}
