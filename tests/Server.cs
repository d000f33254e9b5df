/*
 * Serves fixed bodies over HTTP on a free loopback port so tests can point game URLs at it and
 * count what was requested. Tests fill Answers by path before the game asks. Each request is
 * queued in order of arrival, and Count reads that queue while the serve loop runs on the thread
 * pool.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>A web server on 127.0.0.1 for the tests: fixed answers by path, every request kept.</summary>
public sealed class Server : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	public readonly ConcurrentDictionary<string, byte[]> Answers = new ConcurrentDictionary<string, byte[]>();
	public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
	public readonly string Url;

	public Server()
	{
		// Port 0 lets the system pick a free port. The probe is stopped only to learn the number,
		// which the HttpListener then binds.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(Url);
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext c;
			// GetContextAsync throws once Dispose stops the listener; that ends the loop.
			try { c = await listener.GetContextAsync(); } catch { return; }
			Requests.Enqueue(c.Request.Url.PathAndQuery);
			byte[] body;
			// Requests are logged with their query, but answers match the path alone, so
			// "/log?x=1" gets the "/log" body. Unknown paths get 404.
			if (Answers.TryGetValue(c.Request.Url.AbsolutePath, out body)) c.Response.OutputStream.Write(body, 0, body.Length);
			else c.Response.StatusCode = 404;
			c.Response.Close();
		}
	}

	public void Answer(string path, string text) { Answers[path] = Encoding.UTF8.GetBytes(text); }
	/// <summary>
	/// Counts logged requests containing the text anywhere in path or query.
	/// </summary>
	public int Count(string part) { int n = 0; foreach (string r in Requests) if (r.Contains(part)) n++; return n; }
	public void Dispose() { listener.Stop(); listener.Close(); }
}
