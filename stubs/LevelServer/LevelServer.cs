// Stand-in for the game's level server: a plain one, not the real one. It keeps the shared levels in
// memory, answers the level service's SOAP calls (UploadLevel, DownloadLevel) and serves each level's
// picture at /LightBreezeLevels/<CODE>. Clients reach it as an HTTP proxy, so the host in a request is
// ignored and only the path counts. Run it with `mono LevelServer.exe [port]` (default 8642), or call
// LevelServer.Start(port) in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

public class LevelServer
{
	class Level
	{
		public string Text;
		public string Name;
		public byte[] Image;
	}

	const string CodeChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

	TcpListener listener;
	// Keyed by the upper-cased code, so codes match whatever their case.
	Dictionary<string, Level> levels = new Dictionary<string, Level>();
	Random random = new Random();

	// The port listened on (the one chosen by the system when started with port 0).
	public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

	public static LevelServer Start(int port)
	{
		LevelServer server = new LevelServer();
		server.listener = new TcpListener(IPAddress.Loopback, port);
		server.listener.Start();
		Thread thread = new Thread(server.AcceptLoop);
		thread.IsBackground = true;
		thread.Start();
		return server;
	}

	public void Stop()
	{
		listener.Stop();
	}

	static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
		Start(port);
		Console.WriteLine("Level server listening on 127.0.0.1:" + port);
		Thread.Sleep(Timeout.Infinite);
	}

	void AcceptLoop()
	{
		while (true) {
			TcpClient client;
			try {
				client = listener.AcceptTcpClient();
			} catch (Exception) {
				return; // stopped
			}
			ThreadPool.QueueUserWorkItem(Serve, client);
		}
	}

	void Serve(object state)
	{
		using (TcpClient client = (TcpClient)state) {
			try {
				client.ReceiveTimeout = 30000;
				Handle(client.GetStream());
			} catch (Exception e) {
				Console.Error.WriteLine("Level server: " + e.Message);
			}
		}
	}

	void Handle(NetworkStream stream)
	{
		string requestLine = ReadLine(stream);
		if (requestLine == null)
			return;
		string[] parts = requestLine.Split(' ');
		Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		string line;
		while ((line = ReadLine(stream)) != null && line != "") {
			int colon = line.IndexOf(':');
			if (colon > 0)
				headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
		}
		if (parts.Length != 3) {
			Respond(stream, "400 Bad Request", "text/plain", Encoding.ASCII.GetBytes("Bad Request"));
			return;
		}
		int length = 0;
		string value;
		if (headers.TryGetValue("Content-Length", out value))
			int.TryParse(value, out length);
		if (headers.TryGetValue("Expect", out value) && value.ToLowerInvariant() == "100-continue") {
			byte[] proceed = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
			stream.Write(proceed, 0, proceed.Length);
		}
		byte[] body = new byte[length];
		int read = 0;
		while (read < length) {
			int n = stream.Read(body, read, length - read);
			if (n <= 0)
				throw new IOException("connection closed inside the request body");
			read += n;
		}

		string method = parts[0];
		string path = PathOf(parts[1]);
		const string picturePrefix = "/LightBreezeLevels/";
		if (method == "GET" && path.StartsWith(picturePrefix)) {
			byte[] image = null;
			lock (levels) {
				Level level;
				if (levels.TryGetValue(path.Substring(picturePrefix.Length).ToUpperInvariant(), out level))
					image = level.Image;
			}
			if (image != null && image.Length > 0)
				Respond(stream, "200 OK", "image/png", image);
			else
				NotFound(stream);
		}
		else if (method == "POST" && path.StartsWith("/services/")) {
			Soap(stream, body);
		}
		else {
			NotFound(stream);
		}
	}

	// The path of a request target in absolute form (http://host/path) or origin form (/path),
	// without its query.
	static string PathOf(string target)
	{
		int scheme = target.IndexOf("://");
		if (scheme >= 0) {
			int slash = target.IndexOf('/', scheme + 3);
			target = slash >= 0 ? target.Substring(slash) : "/";
		}
		int query = target.IndexOf('?');
		return query >= 0 ? target.Substring(0, query) : target;
	}

	void Soap(NetworkStream stream, byte[] body)
	{
		string operation;
		string result;
		try {
			XmlDocument document = new XmlDocument();
			document.Load(new MemoryStream(body));
			XmlElement call = null;
			foreach (XmlNode node in document.DocumentElement.ChildNodes) {
				if (node is XmlElement && node.LocalName == "Body")
					call = FirstElement(node);
			}
			if (call == null)
				throw new FormatException("no call in the SOAP body");
			operation = call.LocalName;
			if (operation == "UploadLevel") {
				string image = Parameter(call, "img");
				result = Upload(Parameter(call, "levelStringData"), Parameter(call, "levelName"), Parameter(call, "levelCode"),
					string.IsNullOrEmpty(image) ? null : Convert.FromBase64String(image));
			}
			else if (operation == "DownloadLevel") {
				result = Download(Parameter(call, "levelId"));
			}
			else {
				throw new FormatException("unknown operation " + operation);
			}
		} catch (Exception e) {
			string fault = "<soapenv:Fault><faultcode>soapenv:Client</faultcode><faultstring>" + Escape(e.Message) + "</faultstring></soapenv:Fault>";
			Respond(stream, "500 Internal Server Error", "text/xml; charset=utf-8", Envelope(fault));
			return;
		}
		string answer = "<ns:" + operation + "Response xmlns:ns=\"http://pkg\"><ns:return>" + Escape(result) + "</ns:return></ns:" + operation + "Response>";
		Respond(stream, "200 OK", "text/xml; charset=utf-8", Envelope(answer));
	}

	string Upload(string text, string name, string code, byte[] image)
	{
		if (string.IsNullOrEmpty(text) || code == null)
			return "ERROR";
		lock (levels) {
			if (code == "POST_NEW_LEVEL") {
				do {
					code = "";
					for (int i = 0; i < 5; i++)
						code += CodeChars[random.Next(CodeChars.Length)];
				} while (levels.ContainsKey(code));
			}
			else {
				code = code.ToUpperInvariant();
				if (!levels.ContainsKey(code))
					return "ERROR";
			}
			levels[code] = new Level { Text = text, Name = name ?? "", Image = image };
			return code;
		}
	}

	string Download(string code)
	{
		if (string.IsNullOrEmpty(code))
			return "EMPTY_LEVEL_ID";
		Level level;
		lock (levels) {
			if (!levels.TryGetValue(code.ToUpperInvariant(), out level))
				return "NO_ITEM_WAS_FOUND";
		}
		// The name takes exactly the first 20 characters; the level text follows.
		string name = level.Name.Length > 20 ? level.Name.Substring(0, 20) : level.Name.PadRight(20);
		return name + level.Text;
	}

	static XmlElement FirstElement(XmlNode parent)
	{
		foreach (XmlNode node in parent.ChildNodes) {
			if (node is XmlElement)
				return (XmlElement)node;
		}
		return null;
	}

	// The text of the call's parameter with this local name; null if it is absent or xsi:nil.
	static string Parameter(XmlElement call, string name)
	{
		foreach (XmlNode node in call.ChildNodes) {
			if (node is XmlElement && node.LocalName == name) {
				if (((XmlElement)node).GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance") == "true")
					return null;
				return node.InnerText;
			}
		}
		return null;
	}

	static byte[] Envelope(string body)
	{
		return new UTF8Encoding(false).GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body>" + body + "</soapenv:Body></soapenv:Envelope>");
	}

	// Escapes text for an XML element; a carriage return is written as a reference so it survives parsing.
	static string Escape(string text)
	{
		return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\r", "&#xD;");
	}

	static void NotFound(NetworkStream stream)
	{
		Respond(stream, "404 Not Found", "text/plain", Encoding.ASCII.GetBytes("Not Found"));
	}

	static void Respond(NetworkStream stream, string status, string contentType, byte[] body)
	{
		string head = "HTTP/1.1 " + status + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
		byte[] headBytes = Encoding.ASCII.GetBytes(head);
		stream.Write(headBytes, 0, headBytes.Length);
		stream.Write(body, 0, body.Length);
		stream.Flush();
	}

	// One line of the request head without its line end; null at the end of the stream.
	static string ReadLine(NetworkStream stream)
	{
		MemoryStream line = new MemoryStream();
		int b;
		while ((b = stream.ReadByte()) != -1 && b != '\n')
			line.WriteByte((byte)b);
		if (b == -1 && line.Length == 0)
			return null;
		return Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
	}
}
