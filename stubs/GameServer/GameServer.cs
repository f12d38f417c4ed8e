// Stands in for the game's web server (www.game-services.example/gravitybender/): a loopback
// HTTP/1.1 server that the game reaches as its HTTP proxy. It counts confirmed installs per device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer
{
	readonly int installs;
	readonly HashSet<string> rewarded = new HashSet<string>();
	readonly List<string> requests = new List<string>();
	readonly object gate = new object();
	TcpListener listener;
	int port;

	// port 0 picks a free port; Port tells which once started.
	public GameServer(int port, int installs)
	{
		this.port = port;
		this.installs = installs;
	}

	public int Port { get { return port; } }
	public string Url { get { return "http://127.0.0.1:" + port + "/"; } }

	// called with each request line served ("/path?query"), from the server's threads
	public Action<string> RequestServed;

	// the requests served so far, "/path?query" each, oldest first
	public List<string> Requests {
		get { lock (gate) return new List<string>(requests); }
	}

	public void Start()
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Thread t = new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer" };
		t.Start(listener);
	}

	public void Stop()
	{
		if (listener != null)
			listener.Stop();
		listener = null;
	}

	void AcceptLoop(object state)
	{
		TcpListener l = (TcpListener)state;
		while (true) {
			TcpClient client;
			try {
				client = l.AcceptTcpClient();
			} catch (Exception) {
				return;
			}
			ThreadPool.QueueUserWorkItem(_ => Serve(client));
		}
	}

	void Serve(TcpClient client)
	{
		using (client) {
			try {
				NetworkStream stream = client.GetStream();
				stream.ReadTimeout = 5000;
				string requestLine = ReadLine(stream);
				while (true) {
					string header = ReadLine(stream);
					if (header == null || header.Length == 0)
						break;
				}
				int status;
				string body = Answer(requestLine, out status);
				byte[] content = Encoding.UTF8.GetBytes(body);
				string head = "HTTP/1.1 " + status + " " + Reason(status) + "\r\n" +
					"Content-Type: text/plain; charset=utf-8\r\n" +
					"Content-Length: " + content.Length + "\r\n" +
					"Connection: close\r\n\r\n";
				byte[] headBytes = Encoding.ASCII.GetBytes(head);
				stream.Write(headBytes, 0, headBytes.Length);
				stream.Write(content, 0, content.Length);
				stream.Flush();
			} catch (IOException) {
			}
		}
	}

	static string ReadLine(Stream stream)
	{
		StringBuilder sb = new StringBuilder();
		while (true) {
			int c = stream.ReadByte();
			if (c < 0)
				return sb.Length == 0 ? null : sb.ToString();
			if (c == '\n')
				return sb.ToString().TrimEnd('\r');
			sb.Append((char)c);
		}
	}

	static string Reason(int status)
	{
		switch (status) {
		case 200: return "OK";
		case 404: return "Not Found";
		case 405: return "Method Not Allowed";
		default: return "Bad Request";
		}
	}

	// The request line is "GET target HTTP/1.1"; the target is an absolute URI (through a proxy) or a path.
	string Answer(string requestLine, out int status)
	{
		string[] parts = (requestLine ?? string.Empty).Split(' ');
		if (parts.Length != 3) {
			status = 400;
			return "bad request";
		}
		string target = parts[1];
		if (!target.StartsWith("/")) {
			Uri uri;
			if (!Uri.TryCreate(target, UriKind.Absolute, out uri)) {
				status = 400;
				return "bad request";
			}
			target = uri.PathAndQuery;
		}
		if (parts[0] != "GET") {
			status = 405;
			return "only GET";
		}
		int q = target.IndexOf('?');
		string path = q < 0 ? target : target.Substring(0, q);
		Dictionary<string, string> query = ParseQuery(q < 0 ? string.Empty : target.Substring(q + 1));
		string uuid;
		query.TryGetValue("uuid", out uuid);
		uuid = uuid ?? string.Empty;

		string body;
		status = 200;
		lock (gate) {
			switch (path) {
			case "/gravitybender/checkinstall.php":
				body = (rewarded.Contains(uuid) ? 0 : installs).ToString();
				break;
			case "/gravitybender/markrewarded.php":
				rewarded.Add(uuid);
				body = "ok";
				break;
			case "/gravitybender/theend.php":
				body = "ok";
				break;
			default:
				status = 404;
				body = "not found";
				break;
			}
			requests.Add(target);
		}
		Action<string> served = RequestServed;
		if (served != null)
			served(target);
		return body;
	}

	static Dictionary<string, string> ParseQuery(string query)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		foreach (string pair in query.Split('&')) {
			if (pair.Length == 0)
				continue;
			int eq = pair.IndexOf('=');
			string name = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
			values[Unescape(name)] = Unescape(value);
		}
		return values;
	}

	static string Unescape(string s)
	{
		return Uri.UnescapeDataString(s.Replace('+', ' '));
	}
}
