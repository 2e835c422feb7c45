// Stand-in for the Photon lobby server: on 127.0.0.1 it keeps lobbies and rooms made on demand,
// gives actor numbers, sends room lists (event 252) and their changes (event 251), relays raised
// events to the other players of the room (254 = sender, 245 = data) and tells them who leaves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

public static class PhotonServer
{
	class Peer { internal System.IO.Stream s; internal int actor; internal string lobby, room; }

	static readonly List<Peer> gPeers = new List<Peer>();
	static readonly Dictionary<string, string> gRoomLobby = new Dictionary<string, string>();
	static int gActors;

	static void Send(Peer p, char kind, byte code, params object[] args)
	{
		try { Wire.Send(p.s, Wire.Make(kind, code, args)); } catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException) { }
	}

	static Hashtable Counts(string lobby, string only = null)
	{
		Hashtable h = new Hashtable();
		foreach (KeyValuePair<string, string> r in gRoomLobby)
			if (r.Value == lobby && (only == null || only == r.Key)) h[r.Key] = gPeers.Count(p => p.room == r.Key);
		return h;
	}

	static void RoomChanged(string room)
	{
		string lobby = gRoomLobby[room];
		foreach (Peer p in gPeers.Where(p => p.lobby == lobby && p.room == null)) Send(p, 'E', 251, (byte)245, Counts(lobby, room));
	}

	static void Leave(Peer p)
	{
		if (p.room == null) return;
		string room = p.room;
		p.room = null;
		foreach (Peer o in gPeers.Where(o => o.room == room)) Send(o, 'E', 254, (byte)254, p.actor);
		RoomChanged(room);
	}

	static void Serve(TcpClient c)
	{
		Peer me;
		lock (gPeers)
		{
			me = new Peer { s = c.GetStream(), actor = ++gActors };
			gPeers.Add(me);
		}
		Send(me, 'T', 0, (byte)0, Environment.TickCount64);
		Message m;
		while ((m = Wire.Read(me.s)) != null)
		{
			lock (gPeers)
			{
				if (m.code == 255 && m.args.ContainsKey(242))
				{
					me.room = (string)m.args[255];
					gRoomLobby[me.room] = (string)m.args[242];
					Send(me, 'R', 255, (byte)254, me.actor);
					RoomChanged(me.room);
				}
				else if (m.code == 255)
				{
					me.lobby = (string)m.args[255];
					Send(me, 'R', 255, (byte)254, me.actor);
					Send(me, 'E', 252, (byte)245, Counts(me.lobby));
				}
				else if (m.code == 254)
				{
					Leave(me);
					Send(me, 'R', 254);
				}
				else if (m.code == 253 && me.room != null)
				{
					// Raised events always go to every other player in the room; unlike Photon's
					// Lite application, there are no receiver groups and no event cache.
					foreach (Peer o in gPeers.Where(o => o.room == me.room && o != me))
						Send(o, 'E', (byte)m.args[244], (byte)254, me.actor, (byte)245, m.args[245]);
				}
			}
		}
		lock (gPeers)
		{
			Leave(me);
			gPeers.Remove(me);
		}
		c.Close();
	}

	public static int Start(int port)
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		new Thread(() =>
		{
			while (true)
			{
				TcpClient c = l.AcceptTcpClient();
				new Thread(() => Serve(c)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
		return ((IPEndPoint)l.LocalEndpoint).Port;
	}

	public static void Main(string[] args)
	{
		int port = Start(args.Length > 0 ? int.Parse(args[0]) : 5055);
		Console.WriteLine("Photon lobby server stand-in on 127.0.0.1:" + port);
		Thread.Sleep(Timeout.Infinite);
	}
}
