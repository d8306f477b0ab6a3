/*
 * Menus builds every GUI element from the Menus text resource plus generated lines for the
 * achievement grid, in named groups that Show and Hide switch on and off. CheckButtons turns the
 * current touches into CustomTouch records, marking those on a button or behind an open popup or
 * full menu. It then hands each tap that ends on a button to the Game component's
 * ButtonWasPressed. Popups, match setup, experience and achievements, purchases through Unity IAP
 * with this class as store listener, and Heyzap ads run from here too. Static fields carry the
 * mode, match and touch state that Guns and other code read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;

public enum AndroidStorefronts { None, Google }

public class CustomTouch {
	public Vector2 position;
	public TouchPhase phase;
	// On a shown button, or while a popup or a full menu is open
	public bool OnMenu;
}

public class Menus : MonoBehaviour, IStoreListener {

	/// <summary>
	/// Mode codes are those listed above LoadGame; LoadGame copies the old value into LastMode
	/// before setting a new one.
	/// </summary>
	public static int GameMode;
	public static int LastMode;
	public static bool FirstOpen;
	public static CustomTouch[] Touches;
	/// <summary>
	/// The button whose touch ended in the latest CheckButtons, or empty. Guns.UpdateGun and
	/// RematchProcessBegan poll it.
	/// </summary>
	public static string SelectedButton;
	/// <summary>
	/// The Instance given to the last popup shown; the plain Popup sets it empty.
	/// </summary>
	public static string PopupInstance;
	public static AudioSource EffectsSource;
	public static IStoreController StoreController;

	public static string PlayerName;
	public static string OpponentName;
	public static int OpponentFriends;
	public static int RandomSeed;
	public static bool IsSim;
	public static bool IsRematch;
	public static bool IsFriendMatch;
	public static bool GameEnded;
	public static string MatchActionOpp;
	public static string MatchAction;
	public static string MatchPrefix;

	/// <summary>
	/// Hidden together before any popup is shown and whenever a Popup button is pressed.
	/// </summary>
	private static string[] PopupGroups = { "Popup", "PopupOK", "PopupOne", "PopupTwo", "PopupShare" };
	/// <summary>
	/// While any of these groups or the Popup group is active, every touch is marked OnMenu.
	/// </summary>
	private static string[] FullMenus = { "Store", "Friend", "User", "More", "Match", "Achievements", "GameOver" };
	/// <summary>
	/// Keyed by element name; a later line with the same name replaces the entry, though the
	/// earlier object remains.
	/// </summary>
	private Dictionary<string, GUIElement> Elements = new Dictionary<string, GUIElement>();
	private Dictionary<string, GameObject> Groups = new Dictionary<string, GameObject>();
	/// <summary>
	/// Kept in file order, and ButtonAt takes the first match, so where buttons overlap the earlier
	/// line wins.
	/// </summary>
	private List<string> Buttons = new List<string>();
	/// <summary>
	/// Set by BeginTransaction and cleared by either purchase result; AdHold waits on it.
	/// </summary>
	private bool InTransaction;
	private bool AdsHeld;

	/// <summary>
	/// Looked up on each use, so a Game component must sit on the same object.
	/// </summary>
	private Game TheGame { get { return (Game)GetComponent(typeof(Game)); } }

	public virtual void Awake () {
		GameMode = 0;
		LastMode = 0;
		FirstOpen = true;
		Touches = new CustomTouch[0];
		SelectedButton = string.Empty;
		PopupInstance = string.Empty;
		MatchAction = string.Empty;
		PlayerName = Saver.Get("PlayerName");
		EffectsSource = gameObject.AddComponent<AudioSource>();

		// One line an element: group, name, kind (T text, P picture, B button; lower case starts hidden),
		// viewport x, y, width, height, text
		var Lines = ((TextAsset)Resources.Load("Menus")).text.Split('\n').ToList();
		// Six achievements a row, 0.16 apart across and 0.25 down per row. For example, i = 7
		// gives X = 0.19 and Y = 0.33: picture at 0.43, name at 0.39, description at 0.33.
		for (int i = 0; i < App.Achievements.Length; i++) {
			float X = 0.03f + i % 6 * 0.16f, Y = 0.58f - i / 6 * 0.25f;
			Lines.Add("Achievements Achievements" + i + " P " + X + " " + (Y + 0.1f) + " 0.06 0.1");
			Lines.Add("Achievements Achievements" + i + "Name T " + X + " " + (Y + 0.06f) + " 0.15 0.04");
			Lines.Add("Achievements Achievements" + i + "Description T " + X + " " + Y + " 0.15 0.06");
		}
		foreach (var Line in Lines) {
			// At most eight fields, so the text keeps its spaces; lines with fewer than seven
			// fields, such as blank ones, are skipped.
			var Bits = Line.Trim().Split(new char[] { ' ' }, 8);
			if (Bits.Length < 7) continue;
			// A group is created on its first mention and starts inactive, so nothing shows until
			// Show.
			if (!Groups.ContainsKey(Bits[0])) {
				Groups[Bits[0]] = new GameObject(Bits[0]);
				Groups[Bits[0]].SetActive(false);
			}
			var Item = new GameObject(Bits[1]);
			Item.transform.parent = Groups[Bits[0]].transform;
			Item.transform.position = new Vector3(float.Parse(Bits[3], CultureInfo.InvariantCulture), float.Parse(Bits[4], CultureInfo.InvariantCulture), 0);
			GUIElement Element;
			// T in either case makes a text. Every other kind is a picture loaded by element name
			// plus the screen-size suffix, such as @2x.
			if (char.ToUpper(Bits[2][0]) == 'T') {
				Element = Item.AddComponent<GUIText>();
				// The text is looked up through Loc, and a literal backslash-n in the file becomes
				// a line break.
				if (Bits.Length > 7) ((GUIText)Element).text = Loc.L(Bits[7]).Replace("\\n", "\n");
			} else {
				Element = Item.AddComponent<GUITexture>();
				((GUITexture)Element).texture = (Texture2D)Resources.Load(Bits[1] + Settings.Suffix);
			}
			// Width and height are fractions of the screen, turned into pixels once here: 0.15 on
			// a 1080-pixel-wide screen is 162 pixels.
			Element.pixelInset = new Rect(0, 0, float.Parse(Bits[5], CultureInfo.InvariantCulture) * Screen.width, float.Parse(Bits[6], CultureInfo.InvariantCulture) * Screen.height);
			// Only upper-case B registers a button; a lower-case b element starts hidden and is
			// never a button.
			if (Bits[2] == "B") Buttons.Add(Bits[1]);
			if (char.IsLower(Bits[2][0])) Item.SetActive(false);
			Elements[Bits[1]] = Element;
		}

		var Builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (var Id in new string[] { "days5", "days75", "days250", "propack" }) {
			// Google ids carry a package prefix and a managed suffix, so ProcessPurchase receives
			// those longer ids there.
			if (AndroidStorefront() == AndroidStorefronts.Google) Builder.AddProduct("com.evbebex.guncollector." + Id + "managed", ProductType.Consumable);
			else Builder.AddProduct(Id, ProductType.Consumable);
		}
		// StoreController stays null until OnInitialized, and Purchase and PurchasableItemCost
		// need it.
		UnityPurchasing.Initialize(this, Builder);

		// Only a completed rewarded video is reported to Game; other states are ignored.
		HZIncentivizedAd.SetDisplayListener((State, Tag) => {
			if (State == "incentivized_result_complete") TheGame.FinishedRewardedVideo(true);
		});
		HZIncentivizedAd.Fetch();
	}

	// GUI
	public virtual GUIElement Get (string Name) { return Elements[Name]; }

	public virtual void Show (string Group) { Groups[Group].SetActive(true); }

	/// <summary>
	/// The group name ALL hides every group; any other name must exist, or the dictionary throws.
	/// </summary>
	public virtual void Hide (string Group) {
		if (Group != "ALL") Groups[Group].SetActive(false);
		else foreach (var Each in Groups.Values) Each.SetActive(false);
	}

	public virtual void RestartMenus () {
		Hide("ALL");
		Get("Fade").color = new Color(0, 0, 0, 0);
	}

	/// <summary>
	/// Each frame closes 5 × deltaTime of the remaining gap. At 30 fps that is a sixth, so fading
	/// from 0 to 1 takes 26 frames to come within 0.01. The Fade group is left shown even at alpha
	/// 0.
	/// </summary>
	public virtual IEnumerator Fade (float Alpha) {
		var Cover = Get("Fade");
		Show("Fade");
		while (Math.Abs(Cover.color.a - Alpha) > 0.01f) {
			Cover.color = new Color(0, 0, 0, Mathf.Lerp(Cover.color.a, Alpha, Time.deltaTime * 5));
			yield return null;
		}
	}

	// The shown button under a point; while a popup is open, only the popup's
	private string ButtonAt (Vector2 Point) {
		// HitTest also needs the element to be active, so hidden buttons never match; gives null
		// when no button is under the point.
		bool PopupOpen = Groups["Popup"].activeSelf;
		return Buttons.FirstOrDefault(Name => (!PopupOpen || Name.StartsWith("Popup")) && Elements[Name].HitTest(new Vector3(Point.x, Point.y, 0)));
	}

	public virtual void CheckButtons () {
		SelectedButton = string.Empty;
		bool Blocked = Groups["Popup"].activeSelf || FullMenus.Any(Name => Groups[Name].activeSelf);
		// Names[i] belongs to Touches[i], because both are built from Input.touches in the same
		// order.
		var Names = Input.touches.Select(Touch => ButtonAt(Touch.position)).ToArray();
		Touches = Input.touches.Select((Touch, i) => new CustomTouch { position = Touch.position, phase = Touch.phase,
			OnMenu = Blocked || Names[i] != null }).ToArray();
		for (int i = 0; i < Touches.Length; i++) {
			var Name = Names[i];
			// Only a touch that ends on a button presses it; with several, SelectedButton keeps
			// the last one.
			if (Name == null || Touches[i].phase != TouchPhase.Ended) continue;
			SelectedButton = Name;
			// Popup buttons close every popup group. A name ending in Back hides the group named
			// by the rest, so StoreBack hides Store, and Game is told after hiding.
			if (Name.StartsWith("Popup")) foreach (var Group in PopupGroups) Hide(Group);
			else if (Name.EndsWith("Back")) Hide(Name.Substring(0, Name.Length - 4));
			TheGame.ButtonWasPressed(Name);
		}
	}

	public virtual bool Began (CustomTouch TheTouch) { return TheTouch.phase == TouchPhase.Began && !TheTouch.OnMenu; }
	public virtual bool Moved (CustomTouch TheTouch) { return TheTouch.phase == TouchPhase.Moved && !TheTouch.OnMenu; }
	public virtual bool Ended (CustomTouch TheTouch) { return TheTouch.phase == TouchPhase.Ended && !TheTouch.OnMenu; }

	/// <summary>
	/// Hides all popup kinds first so only one shows, then wraps the message at 40 characters.
	/// </summary>
	private void ShowPopup (string Title, string Message, string Instance, string Kind) {
		foreach (var Group in PopupGroups) Hide(Group);
		((GUIText)Get("PopupTitle")).text = Title;
		((GUIText)Get("PopupMessage")).text = BreakText(Message, 40);
		PopupInstance = Instance;
		Show("Popup");
		Show(Kind);
	}

	public virtual void Popup (string Title, string Message) { ShowPopup(Title, Message, string.Empty, "PopupOK"); }

	public virtual void Popup1 (string Title, string Message, string Instance, string Button) {
		ShowPopup(Title, Message, Instance, "PopupOne");
		((GUIText)Get("Popup1Text")).text = Button;
	}

	public virtual void Popup2 (string Title, string Message, string Instance) { Popup2(Title, Message, Instance, Loc.L("Yes"), Loc.L("No")); }

	public virtual void Popup2 (string Title, string Message, string Instance, string Yes, string No) {
		ShowPopup(Title, Message, Instance, "PopupTwo");
		((GUIText)Get("PopupTwo1Text")).text = Yes;
		((GUIText)Get("PopupTwo2Text")).text = No;
	}

	/// <summary>
	/// Shows the OK group beside the share group.
	/// </summary>
	public virtual void PopupShare (string Title, string Message, string Instance) {
		ShowPopup(Title, Message, Instance, "PopupShare");
		Show("PopupOK");
	}

	/// <summary>
	/// Greedy wrap on spaces: "aa bb cc" at width 5 gives "aa bb", then "cc". A word longer than
	/// Width stands alone unbroken.
	/// </summary>
	public virtual string BreakText (string Text, int Width) {
		var Lines = new List<string>();
		var Line = string.Empty;
		foreach (var Word in Text.Split(' ')) {
			if (Line.Length > 0 && Line.Length + 1 + Word.Length > Width) {
				Lines.Add(Line);
				Line = Word;
			} else Line = Line.Length == 0 ? Word : Line + " " + Word;
		}
		Lines.Add(Line);
		return string.Join("\n", Lines);
	}

	// Modes: 0 range, -2 practice, -1 simulated match, 1 online match
	public virtual IEnumerator LoadGame (int Mode) {
		// Nothing runs yet on the first open; afterwards every Game coroutine is stopped and only
		// FlashSign is restarted, by name.
		if (!FirstOpen) {
			TheGame.StopAllCoroutines();
			TheGame.StartCoroutine("FlashSign");
		}
		LastMode = GameMode;
		GameMode = Mode;
		GameEnded = false;
		MatchAction = string.Empty;
		Guns.AllowFireReload = false;
		Guns.AllowOpponentFire = false;
		Gyro.Swiped = new Vector2(0, 0);
		TheGame.ResetVariables();
		TheGame.StartCoroutine(TheGame.SetupGame(Mode));
		yield break;
	}

	/// <summary>
	/// On success the trimmed reply is split on commas, so 4,10000,0 gives three fields.
	/// </summary>
	public virtual IEnumerator CallScript (string Script, Action<string[]> Success, Action Failure) {
		var Request = new WWW(Settings.Server + Script);
		yield return Request;
		if (Request.error != null) Failure();
		else Success(Request.text.Trim().Split(','));
	}

	// Multiplayer: online play is Game Center's, on iOS only
	public virtual void Login () {
		Social.localUser.Authenticate(Success => {
			// A failed sign-in keeps the saved name.
			if (!Success) return;
			PlayerName = Social.localUser.userName;
			Saver.Set("PlayerName", PlayerName);
			Saver.Save();
		});
	}

	public static bool GameCenterAuthenticated () { return Application.platform == RuntimePlatform.IPhonePlayer && Social.localUser.authenticated; }

	public static bool RealtimeMultiplayer () { return GameCenterAuthenticated(); }

	public static void GameCenterSend (string Target, string Method, string Message, bool Reliable) {
		// Without an authenticated Game Center player on iOS, a popup says online play is
		// unavailable.
		if (!RealtimeMultiplayer()) Game.Menu.Popup(Loc.L("Online play"), Loc.L("OnlineUnavailable"));
	}

	public virtual void GameCenterInviteFriend (int Mode) { GameCenterSend("Camera", "Invite", Mode.ToString(), true); }

	// A simulated match against the recorded opponent: name, seed, prefix (gun,,,friends), actions
	public virtual IEnumerator FindMatch (int Mode) {
		var Record = ((TextAsset)Resources.Load("Opponent")).text.Split('\n');
		OpponentName = Record[0].Trim();
		RandomSeed = int.Parse(Record[1]);
		var Prefix = System.Text.RegularExpressions.Regex.Split(Record[2].Trim(), ",,,");
		OpponentFriends = int.Parse(Prefix[1]);
		MatchActionOpp = Record[3].Trim();
		IsSim = true;
		IsRematch = false;
		IsFriendMatch = false;
		// The player's prefix is made before the opponent's, and then mode -1 loads.
		TheGame.MatchPrefixGenerate();
		TheGame.MatchPrefixOpponent(new UnityScript.Lang.Array(Prefix[0], Prefix[1]));
		TheGame.StartCoroutine(LoadGame(-1));
		yield break;
	}

	/// <summary>
	/// No separator is added between actions.
	/// </summary>
	public static void AppendMatchAction (string Action) { MatchAction += Action; }

	public virtual IEnumerator ReportYourSimData () {
		var Form = new WWWForm();
		Form.AddField("tag", Settings.DeviceID);
		Form.AddField("name", PlayerName);
		Form.AddField("seed", RandomSeed);
		Form.AddField("prefix", MatchPrefix);
		Form.AddField("actions", MatchAction);
		// The reply is not read.
		yield return new WWW(Settings.Server + "report.php", Form);
	}

	public virtual IEnumerator RematchProcessBegan () {
		var Rematch = Get("GameOverRematch");
		Rematch.color = new Color(Rematch.color.r, Rematch.color.g, Rematch.color.b, 1); // a recorded opponent is always ready
		((GUIText)Get("GameOverRematchText")).material.color = Color.white;
		while (SelectedButton != "GameOverRematch") yield return null;
		IsRematch = true;
		TheGame.StartCoroutine(LoadGame(GameMode));
	}

	// Progress
	public static void Score (string Stat) {
		// A missing counter reads as 0, so the first call stores 1.
		Saver.Set(Stat, Saver.GetInt(Stat) + 1);
		Saver.Save();
	}

	public static void HighScore (string Board, int Value) { Social.ReportScore(Value, Board, Done => {}); }

	public virtual void ShowLeaderboards () { Social.ShowLeaderboardUI(); }

	public virtual void Achievement (string Id, float Percent) {
		var Found = App.Achievements.FirstOrDefault(Item => Item.Id == Id);
		// Unknown ids are ignored, and only a higher whole percentage is stored. With 40 saved,
		// 40.7 is dropped, while 150 is clamped to 100 and completes.
		if (Found == null || (int)Percent <= Found.Progress) return;
		Found.Progress = Mathf.Clamp(Percent, 0, 100);
		Social.ReportProgress(Id, Found.Progress, Done => {});
		// LocalReported makes completion reach Game once per achievement.
		if (Found.Progress >= 100 && !Found.LocalReported) {
			Found.LocalReported = true;
			TheGame.AchievementCompleted(Found);
		}
	}

	/// <summary>
	/// A whole percentage of completed achievements: 5 of 12 gives 41.
	/// </summary>
	public static int Completion () { return App.Achievements.Count(Item => Item.LocalReported) * 100 / App.Achievements.Length; }

	public virtual void AddExperience (int Amount) {
		int OldLevel = Level();
		Saver.Set("Experience", Saver.GetInt("Experience") + Amount);
		Saver.Save();
		// One call however many levels are crossed: from 950, adding 2100 reaches level 4 and
		// reports 4.
		if (Level() > OldLevel) TheGame.GainedLevel(Level());
	}

	// A thousand experience a level
	public virtual int Level () { return Saver.GetInt("Experience") / 1000 + 1; }

	public virtual float Progress () { return Saver.GetInt("Experience") % 1000 / 1000f; }

	// Store
	public static AndroidStorefronts AndroidStorefront () {
		return Application.platform == RuntimePlatform.Android ? AndroidStorefronts.Google : AndroidStorefronts.None;
	}

	public virtual void OnInitialized (IStoreController Controller) { StoreController = Controller; }

	public virtual PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs Args) {
		// Complete tells the store the consumable is finished.
		InTransaction = false;
		TheGame.CompletePurchase(Args.purchasedProduct.definition.id);
		return PurchaseProcessingResult.Complete;
	}

	public virtual void OnPurchaseFailed (Product TheProduct, PurchaseFailureReason Reason) {
		InTransaction = false;
		Popup(Loc.L("Purchase failed"), Loc.L("PurchaseFailed"));
	}

	public virtual string PurchasableItemCost (string Id) {
		// Gives empty when no product has the id.
		foreach (var TheProduct in StoreController.products.all) if (TheProduct.definition.id == Id) return TheProduct.metadata.localizedPriceString;
		return string.Empty;
	}

	public virtual void BeginTransaction () { InTransaction = true; }

	/// <summary>
	/// The flag goes up before the store call, so AdHold waits until ProcessPurchase or
	/// OnPurchaseFailed clears it.
	/// </summary>
	public virtual void Purchase (string Id) {
		BeginTransaction();
		StoreController.InitiatePurchase(Id);
	}

	// Purchases are consumed when made: there is nothing for the store to restore
	public virtual void Restore () { Popup(Loc.L("Restore"), Loc.L("NothingToRestore")); }

	// No ad while a purchase is under way
	public virtual IEnumerator AdHold () {
		AdsHeld = true;
		// Waits at least one frame even with no purchase running.
		do yield return null; while (InTransaction);
		AdsHeld = false;
	}

	// Ads
	public virtual bool CachedVideo () { return HZIncentivizedAd.IsAvailable(); }

	/// <summary>
	/// The outcome arrives through the display listener set in Awake.
	/// </summary>
	public virtual void RunVideo () { HZIncentivizedAd.Show(); }

	public virtual void FirstAd () { MenuReturnAd(); }

	/// <summary>
	/// Skipped while AdHold is running.
	/// </summary>
	public virtual void MenuReturnAd () { if (!AdsHeld) HZInterstitialAd.Show(); }

	// Sharing
	public virtual void ShareFacebook (string Url) {
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + Uri.EscapeDataString(Url));
		// Reported as completed as soon as the page is opened.
		TheGame.ShareCompleted();
	}

	public virtual void ShareTwitter (string Text) {
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(Text));
		TheGame.ShareCompleted();
	}
}
