// Stand-in for Photon's LiteLobbyPeer (the lite lobby client of the Photon client library): it
// talks to the lobby server stand-in over TCP. The server's address comes from PHOTON_SERVER
// (host or host:port), 127.0.0.1 by default; only the port is taken from the address the game names.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon.LitePeer.Examples
{
	public class LiteLobbyPeer
	{
		IPhotonPeerListener pListener;
		TcpClient pClient;
		NetworkStream pStream;
		bool pClosing;
		long pOffset;
		ConcurrentQueue<Action> pIncoming = new ConcurrentQueue<Action>();
		List<Message> pOutgoing = new List<Message>();

		public LiteLobbyPeer(IPhotonPeerListener listener) { pListener = listener; }

		public bool Connect(string address, string application)
		{
			string host = "127.0.0.1";
			int port = int.Parse(address.Substring(address.LastIndexOf(':') + 1));
			string setting = Environment.GetEnvironmentVariable("PHOTON_SERVER");
			if (!string.IsNullOrEmpty(setting))
			{
				string[] hp = setting.Split(':');
				host = hp[0];
				if (hp.Length > 1) port = int.Parse(hp[1]);
			}
			new Thread(() =>
			{
				try
				{
					pClient = new TcpClient();
					pClient.Connect(host, port);
					pStream = pClient.GetStream();
				}
				catch (SocketException)
				{
					pIncoming.Enqueue(() => pListener.OnStatusChanged(StatusCode.ExceptionOnConnect));
					return;
				}
				pIncoming.Enqueue(() => pListener.OnStatusChanged(StatusCode.Connect));
				Message m;
				while ((m = Wire.Read(pStream)) != null)
				{
					Message got = m;
					if (got.kind == 'T') pOffset = (long)got.args[0] - Environment.TickCount64;
					else if (got.kind == 'R')
					{
						OperationResponse r = new OperationResponse { OperationCode = got.code, Parameters = got.args };
						pIncoming.Enqueue(() => pListener.OnOperationResponse(r));
					}
					else
					{
						EventData e = new EventData { Code = got.code, Parameters = got.args };
						pIncoming.Enqueue(() => pListener.OnEvent(e));
					}
				}
				if (!pClosing) pIncoming.Enqueue(() => pListener.OnStatusChanged(StatusCode.DisconnectByServer));
			}) { IsBackground = true }.Start();
			return true;
		}

		public void Disconnect()
		{
			SendOutgoingCommands();
			StopThread();
			pIncoming.Enqueue(() => pListener.OnStatusChanged(StatusCode.Disconnect));
		}

		public void Service()
		{
			SendOutgoingCommands();
			while (DispatchIncomingCommands()) { }
		}

		public void StopThread()
		{
			pClosing = true;
			if (pClient != null) pClient.Close();
		}

		public bool SendOutgoingCommands()
		{
			if (pStream == null || pClosing) return false;
			try
			{
				foreach (Message m in pOutgoing) Wire.Send(pStream, m);
			}
			catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException)
			{
			}
			pOutgoing.Clear();
			return false;
		}

		// Calls back one queued response, event or status change, on the caller's thread.
		public bool DispatchIncomingCommands()
		{
			if (!pIncoming.TryDequeue(out Action a)) return false;
			a();
			return true;
		}

		bool Op(byte code, params object[] args)
		{
			pOutgoing.Add(Wire.Make('O', code, args));
			return true;
		}

		/// <summary>
		/// The reliable flag is ignored here and every event goes over TCP; Photon sends the event
		/// unreliably when it is false.
		/// </summary>
		public bool OpRaiseEvent(byte code, Hashtable data, bool reliable) { return Op(253, (byte)244, code, (byte)245, data); }
		public bool OpJoin(string room) { return Op(255, (byte)255, room); }
		public bool OpLeave() { return Op(254); }
		/// <summary>
		/// Here the properties and broadcast arguments are dropped; Photon's OpJoinFromLobby sends
		/// them with the join.
		/// </summary>
		public bool OpJoinFromLobby(string room, string lobby, Hashtable properties, bool broadcast) { return Op(255, (byte)255, room, (byte)242, lobby); }
		public int ServerTimeInMilliSeconds { get { return (int)(Environment.TickCount64 + pOffset); } }
	}
}
