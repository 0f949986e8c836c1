// Stand-in for the game server and CDN: HTTP (CDN files, REST) and the WebSocket on 127.0.0.1, plus Program.Main.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
	public partial class Server
	{
		// Knobs (plain settable; defaults suit a person playing)
		public int DuelRoundTimeoutSeconds = 300;        // a duel turn untouched this long may be skipped by the other player
		public int LiveAnswerTimeoutSeconds = 20;        // a disconnected player's round in a live match times out after this
		public int? BotChallengeTimeoutSeconds;          // when set, served bots.json says this instead of its ChallengeTimeoutSecs
		public double? BotCorrectAnswerPct;              // when set, served bots.json says this instead of its CorrectAnswerPct
		public Random Rng = new Random();
		public Action<string> Log;                       // one line per request / socket message (Program sets Console.WriteLine)

		public ServerState State { get; private set; }
		public int Port { get; private set; }

		static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "data");
		HttpServer http;
		Timer timer;
		BlockingCollection<KeyValuePair<Sock, string>> outbox;
		readonly Dictionary<string, Sock> sockets = new Dictionary<string, Sock>();   // logged-in player id -> socket

		/// <summary>Starts on 127.0.0.1 (port 0 = a free port) and returns the port. Starting again after Stop keeps the state.</summary>
		public int Start(int port)
		{
			if (State == null) {
				var data = GameData.Load(DataFolder);
				State = new ServerState { Data = data, LowestAppVersion = data.Settings.lowestAppVersion };
				foreach (var b in data.Bots)
					State.Players[b.id] = new PlayerRec { Id = b.id, Name = b.name, IsBot = true, AvatarUrl = b.avatarUrl, XP = b.xp, Ctime = Now() };
			}
			if (port == 0) {
				var l = new TcpListener(IPAddress.Loopback, 0);
				l.Start();
				port = ((IPEndPoint)l.LocalEndpoint).Port;
				l.Stop();
			}
			Port = port;
			outbox = new BlockingCollection<KeyValuePair<Sock, string>>();
			var queue = outbox;
			new Thread(() => {
				foreach (var m in queue.GetConsumingEnumerable()) m.Key.Push(m.Value);
			}) { IsBackground = true, Name = "GameServer sender" }.Start();
			http = new HttpServer(IPAddress.Loopback, port) { ReuseAddress = true };
			http.Log.Output = (d, f) => Log?.Invoke("WSLIB " + d.ToString());
			http.OnGet += (s, e) => Handle(e);
			http.OnPost += (s, e) => Handle(e);
			http.AddWebSocketService<Sock>("/lanrilix2", s => s.server = this);
			http.Start();
			timer = new Timer(_ => Locked(Tick), null, 500, 500);
			return port;
		}

		public void Stop()
		{
			timer?.Dispose();
			http?.Stop();
			outbox?.CompleteAdding();
			if (State != null) lock (State) sockets.Clear();
		}

		public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

		void Locked(Action a)
		{
			try { lock (State) a(); }
			catch (Exception ex) { Log?.Invoke("ERROR " + ex); }
		}

		// Queue a WS message to a player's socket (if connected); sent in order by the sender thread.
		void SendTo(string playerId, object message)
		{
			Sock s;
			if (playerId != null && sockets.TryGetValue(playerId, out s)) Send(s, message);
		}

		void Send(Sock s, object message)
		{
			string json = message as string ?? JsonConvert.SerializeObject(message);
			if (!outbox.IsAddingCompleted) outbox.Add(new KeyValuePair<Sock, string>(s, json));
		}

		bool Connected(string playerId) { return sockets.ContainsKey(playerId); }

		// ---------------- HTTP ----------------

		class Reply { public int Status = 200; public string Type = "application/json"; public byte[] Body; }

		void Handle(HttpRequestEventArgs e)
		{
			var req = e.Request;
			string path = req.Url.AbsolutePath;
			string body = null;
			if (req.HttpMethod == "POST") using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
			Reply reply;
			try {
				reply = Serve(req.HttpMethod, path, req.QueryString, body);
			} catch (Exception ex) {
				Log?.Invoke("ERROR " + ex);
				reply = new Reply { Status = 500, Type = "text/plain", Body = Encoding.UTF8.GetBytes(ex.Message) };
			}
			Log?.Invoke(req.HttpMethod + " " + req.RawUrl + " -> " + reply.Status + (body != null ? " " + Short(body) : ""));
			var res = e.Response;
			res.KeepAlive = false;   // websocket-sharp mishandles reused connections
			res.StatusCode = reply.Status;
			res.ContentType = reply.Type;
			res.ContentLength64 = reply.Body.Length;
			res.OutputStream.Write(reply.Body, 0, reply.Body.Length);
			res.Close();
		}

		static string Short(string s) { s = s.Replace("\n", " "); return s.Length > 160 ? s.Substring(0, 160) + "..." : s; }

		Reply Serve(string method, string path, System.Collections.Specialized.NameValueCollection query, string body)
		{
			const string cdn = "/config/lanrilix-universe/", api = "/lanrilix2/v2";
			if (path.StartsWith(cdn) && path.EndsWith(".json")) {
				string file = Path.Combine(DataFolder, "cdn", path.Substring(cdn.Length).Replace("..", ""));
				if (!File.Exists(file)) return new Reply { Status = 404, Type = "text/plain", Body = Encoding.UTF8.GetBytes("not found") };
				if (path.EndsWith("/bots.json") && (BotChallengeTimeoutSeconds != null || BotCorrectAnswerPct != null)) {
					var bots = JObject.Parse(File.ReadAllText(file));
					if (BotChallengeTimeoutSeconds != null) bots["ChallengeTimeoutSecs"] = BotChallengeTimeoutSeconds.Value;
					if (BotCorrectAnswerPct != null) bots["CorrectAnswerPct"] = BotCorrectAnswerPct.Value;
					return new Reply { Body = Encoding.UTF8.GetBytes(bots.ToString()) };
				}
				return new Reply { Body = File.ReadAllBytes(file) };
			}
			if (path.StartsWith(api + "/")) {
				var seg = Array.ConvertAll(path.Substring(api.Length + 1).TrimEnd('/').Split('/'), Uri.UnescapeDataString);
				JObject input = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
				object result = null;
				lock (State) result = Api(method, seg, query, input);
				if (result == null) return new Reply { Status = 404, Type = "text/plain", Body = Encoding.UTF8.GetBytes("no such endpoint") };
				return new Reply { Body = Encoding.UTF8.GetBytes(result as string ?? JsonConvert.SerializeObject(result)) };
			}
			// Every other GET is an image (pack art, achievements, avatars, share icon): a blank placeholder.
			return new Reply { Type = "image/png", Body = BlankPng };
		}

		static readonly byte[] BlankPng = File.ReadAllBytes(Path.Combine(DataFolder, "blank.png"));

		// ---------------- WebSocket ----------------

		public class Sock : WebSocketBehavior
		{
			internal Server server;
			public string PlayerId;
			protected override void OnMessage(MessageEventArgs e) { server.OnSocketMessage(this, e.Data); }
			protected override void OnOpen()
			{
				// websocket-sharp 1.0.1 hands a message that arrives before its open() returns to Delegate.BeginInvoke,
				// which .NET doesn't support, and drops the connection. Hold messages back until open() is done.
				var ws = Context.WebSocket;
				ReadyState.SetValue(ws, WebSocketState.Connecting);
				ThreadPool.QueueUserWorkItem(_ => {
					for (int i = 0; i < 2000 && (bool)InMessage.GetValue(ws); i++) Thread.Sleep(1);
					ReadyState.SetValue(ws, WebSocketState.Open);
					DeliverQueued.Invoke(ws, null);
				});
			}
			const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
			static readonly FieldInfo ReadyState = typeof(WebSocket).GetField("_readyState", Private), InMessage = typeof(WebSocket).GetField("_inMessage", Private);
			static readonly MethodInfo DeliverQueued = typeof(WebSocket).GetMethod("message", Private);
			protected override void OnClose(CloseEventArgs e) { server.OnSocketClosed(this); }
			public void Push(string json)
			{
				try { if (State == WebSocketState.Open) Send(json); } catch (Exception) { }
			}
		}

		void OnSocketMessage(Sock s, string data)
		{
			Log?.Invoke("WS " + (s.PlayerId ?? "-") + " " + Short(data));
			Locked(() => {
				if (data.Trim() == "PING") { Send(s, new { Event = "PONG" }); return; }
				Command(s, JObject.Parse(data));
			});
		}

		void OnSocketClosed(Sock s)
		{
			Log?.Invoke("WS " + (s.PlayerId ?? "-") + " closed");
			Locked(() => {
				Sock current;
				if (s.PlayerId == null || !sockets.TryGetValue(s.PlayerId, out current) || current != s) return;
				sockets.Remove(s.PlayerId);
				Disconnected(s.PlayerId);
			});
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			var server = new Server { Log = Console.WriteLine };
			int port = server.Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
			Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + " (CDN /config/..., REST /lanrilix2/v2, WebSocket /lanrilix2). Ctrl+C or SIGTERM stops it.");
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			using var term = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGTERM, c => { c.Cancel = true; done.Set(); });
			done.Wait();
			server.Stop();
		}
	}
}
