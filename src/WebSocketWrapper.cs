using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using WebSocketSharp;

namespace Fbsc2
{
	/// <summary>
	/// Game-service socket. Every socket event reaches the registered handlers on the main thread.
	/// Commands sent while closed (or, except the login, before LOGGED_IN) are queued and sent after
	/// the login; while open it pings every config.Delay ms and drops the connection (ping timeout,
	/// then close) when nothing arrives for two delays.
	/// </summary>
	public class WebSocketWrapper
	{
		const string PING = "{\"command\":\"PING\"}";

		readonly WebSocketConfig config;
		readonly List<string> queue = new List<string>();
		Action<object> onOpen, onMessage, onClose, onError, onPingTimeout;
		WebSocket socket;   // the current connection (connecting or open); events of older ones are ignored
		bool open, destroyed;
		string pendingLogin;
		float lastReceived;

		/// <summary>
		/// Set by the game service on LOGGED_IN; reset on close.
		/// </summary>
		public bool isLoggedIn;

		/// <summary>
		/// The last command run (pings excluded), for resending after a reconnect.
		/// </summary>
		public string LastCommand { get; private set; }

		public WebSocketWrapper(WebSocketConfig config)
		{
			this.config = config;
			MainThreadRunner.Ensure();
		}

		public void RegisterEvents(Action<object> onOpen, Action<object> onMessage, Action<object> onClose, Action<object> onError, Action<object> onPingTimeout)
		{
			this.onOpen = onOpen;
			this.onMessage = onMessage;
			this.onClose = onClose;
			this.onError = onError;
			this.onPingTimeout = onPingTimeout;
		}

		/// <summary>
		/// Opens the connection unless one is open or being opened.
		/// </summary>
		public void Connect()
		{
			if (destroyed || socket != null) return;
			var ws = new WebSocket(config.Url);
			ws.Log.Output = (data, path) => { };
			socket = ws;
			ws.OnOpen += (s, e) => OnMain(ws, () => Opened(ws, e));
			ws.OnMessage += (s, e) => OnMain(ws, () => Received(e));
			ws.OnError += (s, e) => OnMain(ws, () => onError(e));
			// A connection that fails or breaks is reported as an error before its close, as the game's socket library did.
			ws.OnClose += (s, e) => OnMain(ws, () => {
				if (!e.WasClean) onError(Activator.CreateInstance(typeof(ErrorEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { e.Reason }, null));
				Closed(e);
			});
			Task.Run(() => {
				try { ws.Connect(); }
				catch (Exception e) { Debug.LogWarning("WebSocket connect failed: " + e.Message); }
				if (ws.ReadyState != WebSocketState.Open) OnMain(ws, () => Closed(null));
			});
		}

		/// <summary>
		/// Closes the connection (the close handler runs next frame) and drops queued commands.
		/// </summary>
		public void Disconnect()
		{
			queue.Clear();
			pendingLogin = null;
			if (socket == null) return;
			Detach();
			MainThreadRunner.Post(() => onClose(null));
		}

		/// <summary>
		/// Closes the connection without raising any more events.
		/// </summary>
		public void Destroy()
		{
			destroyed = true;
			queue.Clear();
			if (socket != null) Detach();
		}

		public void RunCommand(string command, bool isLogin = false)
		{
			if (command == null || destroyed) return;
			if (!isLogin) LastCommand = command;
			if (open && (isLogin || isLoggedIn)) {
				Send(command);
				return;
			}
			if (isLogin) pendingLogin = command;
			else queue.Add(command);
			Connect();
		}

		void OnMain(WebSocket ws, Action action)
		{
			MainThreadRunner.Post(() => { if (socket == ws) action(); });
		}

		void Opened(WebSocket ws, EventArgs e)
		{
			open = true;
			lastReceived = Time.time;
			SchedulePing(ws);
			if (pendingLogin != null) {
				Send(pendingLogin);
				pendingLogin = null;
			}
			onOpen(e);
		}

		void Received(MessageEventArgs e)
		{
			lastReceived = Time.time;
			onMessage(e);
			if (open && isLoggedIn && queue.Count > 0) {
				var commands = queue.ToArray();
				queue.Clear();
				foreach (var command in commands) Send(command);
			}
		}

		void Closed(CloseEventArgs e)
		{
			if (socket != null) Detach();
			onClose(e);
		}

		void SchedulePing(WebSocket ws)
		{
			float delay = config.Delay / 1000f, due = Time.time + delay;
			MainThreadRunner.When(() => Time.time >= due, () => {
				if (socket != ws || !open) return;
				if (Time.time - lastReceived >= 2 * delay) {
					Detach();
					onPingTimeout(null);
					onClose(null);
					return;
				}
				Send(PING);
				SchedulePing(ws);
			});
		}

		void Send(string command)
		{
			try { socket.Send(command); }
			catch (Exception e) { Debug.LogWarning("WebSocket send failed: " + e.Message); }
		}

		/// <summary>
		/// Forgets the current socket (its later events are ignored) and closes it off the main
		/// thread.
		/// </summary>
		void Detach()
		{
			var ws = socket;
			socket = null;
			open = false;
			isLoggedIn = false;
			Task.Run(() => { try { ws.Close(); } catch (Exception) { } });
		}
	}
}
