// Stand-in for the game's score server (not the real one): keeps submitted scores in memory with the time they came and
// answers every request with the asked span's scores, best first, one "name<TAB>score<TAB>country" line each.
// Usage: ScoreServer PORT [SEED_FILE], the seed file holding "name<TAB>score<TAB>country<TAB>days ago" lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

public static class ScoreServer {
	class Score {
		public string name, country;
		public int score;
		public DateTime time;
	}

	static readonly Dictionary<string, int> spanDays = new Dictionary<string, int> { { "day", 1 }, { "week", 7 }, { "month", 30 } };

	/// <summary>Listens on 127.0.0.1 at the port until the listener is stopped.</summary>
	public static HttpListener Start(int port, string seedFile = null){
		List<Score> scores = new List<Score>();
		if (seedFile != null){
			foreach (string[] f in File.ReadAllLines(seedFile).Select(l => l.Split('\t')).Where(f => f.Length == 4)){
				scores.Add(new Score { name = f[0], score = int.Parse(f[1]), country = f[2],
					time = DateTime.UtcNow.AddDays(-double.Parse(f[3], CultureInfo.InvariantCulture)) });
			}
		}
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() => {
			while (listener.IsListening){
				try {
					answer(listener.GetContext(), scores);
				} catch (HttpListenerException){
				}
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	static void answer(HttpListenerContext context, List<Score> scores){
		HttpListenerRequest request = context.Request;
		if (request.HttpMethod == "POST"){
			var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
			scores.Add(new Score { name = form["name"], score = int.Parse(form["score"]), country = "", time = DateTime.UtcNow });
		}
		int days;
		DateTime since = spanDays.TryGetValue(request.QueryString["span"] ?? "all", out days) ? DateTime.UtcNow.AddDays(-days) : DateTime.MinValue;
		byte[] body = Encoding.UTF8.GetBytes(string.Join("\n", scores.Where(s => s.time >= since).OrderByDescending(s => s.score)
			.Select(s => s.name + "\t" + s.score + "\t" + s.country)));
		context.Response.ContentType = "text/plain; charset=utf-8";
		context.Response.OutputStream.Write(body);
		context.Response.Close();
	}

	static void Main(string[] args){
		Start(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
		Console.WriteLine("score server on http://127.0.0.1:" + args[0] + "/");
		Thread.Sleep(Timeout.Infinite);
	}
}
