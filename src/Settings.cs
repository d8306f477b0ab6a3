using UnityEngine;

public static class Settings {

	public static int Quality = 4;
	// The game server's address, under which its scripts stand; the host points it at the server it runs.
	public static string Server = string.Empty;

	public static float DPI { get { return Screen.dpi; } }
	public static string DeviceID { get { return SystemInfo.deviceUniqueIdentifier; } }
	// Art size by screen height
	public static int Scale { get { return Screen.height >= 1080 ? 3 : Screen.height >= 640 ? 2 : 1; } }
	public static string Suffix { get { return Scale > 1 ? "@" + Scale + "x" : string.Empty; } }
}
