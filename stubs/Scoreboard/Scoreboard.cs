// Stand-in for the games portal's scoreboard page (scoreboard.php): a small HTTP server on
// 127.0.0.1 that takes the form the game posts, keeps the scores while it runs and answers
// "names;scores". Point the portal's host at it with http_proxy=http://127.0.0.1:PORT.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class Scoreboard
{
	static readonly List<(string game, string name, int score)> gScores = new List<(string, string, int)>();

	public static int Start(int port)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Task.Run(async () =>
		{
			while (true)
			{
				TcpClient c = await listener.AcceptTcpClientAsync();
				_ = Task.Run(() => Serve(c));
			}
		});
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	static void Serve(TcpClient c)
	{
		using (c)
		{
			NetworkStream s = c.GetStream();
			StreamReader r = new StreamReader(s, Encoding.ASCII);
			r.ReadLine();
			int length = 0;
			string line;
			while (!string.IsNullOrEmpty(line = r.ReadLine()))
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
			char[] body = new char[length];
			for (int read = 0; read < length;) read += r.Read(body, read, length - read);
			byte[] answer = Encoding.UTF8.GetBytes(Answer(Form(new string(body))));
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
			s.Write(head);
			s.Write(answer);
		}
	}

	static Dictionary<string, string> Form(string body)
	{
		Dictionary<string, string> f = new Dictionary<string, string>();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] kv = pair.Split('=', 2);
			f[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
		}
		return f;
	}

	static int Number(Dictionary<string, string> f, string key)
	{
		return f.TryGetValue(key, out string v) && int.TryParse(v, out int n) ? n : 0;
	}

	public static string Answer(Dictionary<string, string> f)
	{
		f.TryGetValue("game", out string game);
		lock (gScores)
		{
			if (f.TryGetValue("app", out string app) && app == "appsave")
				gScores.Add((game, f.GetValueOrDefault("nickname", ""), Number(f, "score")));
			var page = gScores.Where(e => e.game == game).OrderByDescending(e => e.score).Skip(Number(f, "pos")).Take(Number(f, "display_max")).ToList();
			return string.Join("\n", page.Select(e => e.name)) + ";" + string.Join("\n", page.Select(e => e.score));
		}
	}

	public static void Main(string[] args)
	{
		int port = Start(args.Length > 0 ? int.Parse(args[0]) : 8090);
		Console.WriteLine("scoreboard on http://127.0.0.1:" + port + "/ (set http_proxy to it)");
		Task.Delay(-1).Wait();
	}
}
