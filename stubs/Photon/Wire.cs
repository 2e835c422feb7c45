// Stand-in for Photon's wire format, shared by the client and server stand-ins: a length-prefixed
// message of a kind, a code and typed parameters (int, bool, string, float, long, byte, Hashtable).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
	internal class Message
	{
		internal char kind;
		internal byte code;
		internal Dictionary<byte, object> args = new Dictionary<byte, object>();
	}

	internal static class Wire
	{
		// A message of a kind and code whose parameters come as key, value, key, value...
		internal static Message Make(char kind, byte code, object[] args)
		{
			Message m = new Message { kind = kind, code = code };
			for (int i = 0; i < args.Length; i += 2) m.args[(byte)args[i]] = args[i + 1];
			return m;
		}

		static void Put(BinaryWriter w, object v)
		{
			switch (v)
			{
				case null: w.Write('n'); break;
				case int i: w.Write('i'); w.Write(i); break;
				case bool b: w.Write('b'); w.Write(b); break;
				case string s: w.Write('s'); w.Write(s); break;
				case float f: w.Write('f'); w.Write(f); break;
				case long l: w.Write('l'); w.Write(l); break;
				case byte y: w.Write('y'); w.Write(y); break;
				case Hashtable h:
					w.Write('h'); w.Write(h.Count);
					foreach (DictionaryEntry e in h) { Put(w, e.Key); Put(w, e.Value); }
					break;
				default: w.Write('s'); w.Write(v.ToString()); break;
			}
		}

		static object Get(BinaryReader r)
		{
			switch (r.ReadChar())
			{
				case 'i': return r.ReadInt32();
				case 'b': return r.ReadBoolean();
				case 's': return r.ReadString();
				case 'f': return r.ReadSingle();
				case 'l': return r.ReadInt64();
				case 'y': return r.ReadByte();
				case 'h':
					Hashtable h = new Hashtable();
					for (int n = r.ReadInt32(); n > 0; n--) { object k = Get(r); h[k] = Get(r); }
					return h;
				default: return null;
			}
		}

		internal static void Send(Stream s, Message m)
		{
			MemoryStream body = new MemoryStream();
			BinaryWriter w = new BinaryWriter(body);
			w.Write(m.kind); w.Write(m.code); w.Write(m.args.Count);
			foreach (KeyValuePair<byte, object> a in m.args) { w.Write(a.Key); Put(w, a.Value); }
			byte[] b = body.ToArray();
			lock (s)
			{
				s.Write(BitConverter.GetBytes(b.Length));
				s.Write(b);
			}
		}

		// The next message, or null when the connection has closed.
		internal static Message Read(Stream s)
		{
			try
			{
				byte[] len = new byte[4];
				s.ReadExactly(len);
				byte[] b = new byte[BitConverter.ToInt32(len)];
				s.ReadExactly(b);
				BinaryReader r = new BinaryReader(new MemoryStream(b));
				Message m = new Message { kind = r.ReadChar(), code = r.ReadByte() };
				for (int n = r.ReadInt32(); n > 0; n--) { byte k = r.ReadByte(); m.args[k] = Get(r); }
				return m;
			}
			catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException)
			{
				return null;
			}
		}
	}
}
