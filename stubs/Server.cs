// Stand-in for the game's web server, on 127.0.0.1 at a free port, answering by script file name:
// checkIn.php (register, check in), veckIn.php (move a device's last check-in back), report.php (keep a match).
// State lives in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

public static class Server {
	class Device {
		public string Code;
		public int Friends;
		public DateTime LastCheckIn = DateTime.MinValue;
	}

	static Dictionary<string, Device> Devices = new Dictionary<string, Device>();
	public static List<string> Reports = new List<string>();
	static HttpListener Listener;
	static string Address;

	// Starts once; answers the address that the game's scripts stand under.
	public static string Start () {
		if (Listener == null) {
			var Probe = new TcpListener(IPAddress.Loopback, 0);
			Probe.Start();
			int Port = ((IPEndPoint)Probe.LocalEndpoint).Port;
			Probe.Stop();
			Listener = new HttpListener();
			Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			Listener.Start();
			Listener.BeginGetContext(Serve, null);
			Address = "http://127.0.0.1:" + Port + "/System/";
		}
		return Address;
	}

	static void Serve (IAsyncResult Result) {
		var Context = Listener.EndGetContext(Result);
		Listener.BeginGetContext(Serve, null);
		var Query = HttpUtility.ParseQueryString(Context.Request.Url.Query);
		if (Context.Request.HasEntityBody) Query.Add(HttpUtility.ParseQueryString(new StreamReader(Context.Request.InputStream).ReadToEnd()));
		string Reply;
		lock (Devices) Reply = Answer(Path.GetFileName(Context.Request.Url.AbsolutePath), Query);
		Context.Response.StatusCode = Reply == null ? 400 : 200;
		var Bytes = Encoding.UTF8.GetBytes(Reply ?? "Bad request");
		Context.Response.OutputStream.Write(Bytes, 0, Bytes.Length);
		Context.Response.Close();
	}

	static long Code (string tag) { return (long)(tag.Length + 2) * (tag.Length + 6) * (tag.Length + 1); }

	static string Answer (string script, System.Collections.Specialized.NameValueCollection query) {
		var Tag = query["tag"] ?? string.Empty;
		Device TheDevice;
		if (!Devices.TryGetValue(Tag, out TheDevice)) Devices[Tag] = TheDevice = new Device { Code = (10000 + Devices.Count).ToString() };
		if (script == "checkIn.php") {
			if (query["vcode"] == "-1") return "4," + TheDevice.Code + "," + TheDevice.Friends;
			if (query["vcode"] != Code(Tag).ToString()) return null;
			if ((DateTime.Now - TheDevice.LastCheckIn).TotalDays < 1) return "2";
			TheDevice.LastCheckIn = DateTime.Now;
			return "1";
		}
		if (script == "veckIn.php") {
			int Adjust;
			if (!int.TryParse(query["adj"], out Adjust) || query["vcode"] != (Code(Tag) * Adjust).ToString()) return null;
			if (TheDevice.LastCheckIn > DateTime.MinValue.AddSeconds(Adjust)) TheDevice.LastCheckIn = TheDevice.LastCheckIn.AddSeconds(-Adjust);
			return "1";
		}
		if (script == "report.php") {
			Reports.Add(query["name"] + "\n" + query["seed"] + "\n" + query["prefix"] + "\n" + query["actions"]);
			return "1";
		}
		return null;
	}
}
