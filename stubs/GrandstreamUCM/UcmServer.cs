// Stand-in for the Grandstream UCM PBX and its door-entry unit on 127.0.0.1: one port that answers
// HTTPS (with a self-signed certificate made at start) and plain HTTP. POST /api carries the PBX's
// JSON API (UcmState), POST /goform/apicmd the door unit's form API (DoorUnit). State comes from a
// small JSON data file and lives in memory; each request is logged to Log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GrandstreamUCM
{
    /// <summary>
    /// Loads the data file once, giving the whole JSON to a UcmState and its door object to a
    /// DoorUnit, then accepts connections on a background thread and serves each one on the thread
    /// pool. A peeked first byte chooses TLS or plain HTTP; one request is read by its
    /// Content-Length, routed by path to the PBX or the door, and answered with Connection: close.
    /// The certificate is built lazily on the first Start and reused for every connection for the
    /// life of the process. Dispose stops the listener, which makes the accept call throw and so
    /// ends the accept loop.
    /// </summary>
    public class UcmServer : IDisposable
    {
        private static readonly Lazy<X509Certificate2> Certificate = new Lazy<X509Certificate2>(CreateCertificate);
        private readonly TcpListener _listener;

        public UcmState Pbx { get; }
        public DoorUnit Door { get; }
        public TextWriter Log { get; set; } = TextWriter.Null;
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public UcmServer(int port, string dataFile)
        {
            JObject data = JObject.Parse(File.ReadAllText(dataFile));
            Pbx = new UcmState(data);
            Door = new DoorUnit((JObject)data["door"]);
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            X509Certificate2 unused = Certificate.Value;
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Stop();

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    byte[] first = new byte[1];
                    // A TLS handshake starts with 0x16; anything else is read as plain HTTP.
                    if (client.Client.Receive(first, 1, SocketFlags.Peek) == 1 && first[0] == 0x16)
                    {
                        SslStream ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(Certificate.Value, false, SslProtocols.Tls12, false);
                        stream = ssl;
                    }
                    Answer(stream);
                }
                catch (Exception ex) { Log.WriteLine("connection failed: " + ex.Message); }
            }
        }

        private void Answer(Stream stream)
        {
            string[] head = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None);
            string[] requestLine = head[0].Split(' ');
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 1; i < head.Length; i++)
            {
                int colon = head[i].IndexOf(':');
                if (colon > 0) { headers[head[i].Substring(0, colon).Trim()] = head[i].Substring(colon + 1).Trim(); }
            }
            string value;
            if (headers.TryGetValue("Expect", out value) && value.StartsWith("100")) { Write(stream, "HTTP/1.1 100 Continue\r\n\r\n"); }
            byte[] body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
            for (int read = 0, n; read < body.Length; read += n)
            {
                if ((n = stream.Read(body, read, body.Length - read)) <= 0) { break; }
            }
            string text = Encoding.UTF8.GetString(body);

            string status = "200 OK", contentType, answer;
            if (requestLine.Length > 1 && requestLine[0] == "POST" && requestLine[1] == "/api")
            {
                JObject request;
                try { request = JObject.Parse(text); }
                catch (Exception) { request = new JObject(); }
                JObject reply = Pbx.Handle(request);
                Log.WriteLine($"api {request.SelectToken("request.action")} -> status {reply["status"]}");
                contentType = "application/json";
                answer = reply.ToString(Newtonsoft.Json.Formatting.None);
            }
            else if (requestLine.Length > 1 && requestLine[0] == "POST" && requestLine[1] == "/goform/apicmd")
            {
                Dictionary<string, string> form = new Dictionary<string, string>();
                foreach (string pair in text.Split('&'))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    if (kv.Length == 2) { form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = Uri.UnescapeDataString(kv[1].Replace('+', ' ')); }
                }
                answer = Door.Handle(form);
                Log.WriteLine($"door cmd {(form.TryGetValue("cmd", out value) ? value : "")} -> {answer}");
                contentType = "text/xml";
            }
            else
            {
                status = "404 Not Found";
                contentType = "text/plain";
                answer = "Not found";
            }
            byte[] payload = Encoding.UTF8.GetBytes(answer);
            Write(stream, $"HTTP/1.1 {status}\r\nContent-Type: {contentType}; charset=utf-8\r\nContent-Length: {payload.Length}\r\nConnection: close\r\n\r\n");
            stream.Write(payload, 0, payload.Length);
            stream.Flush();
        }

        private static string ReadHead(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                head.Append((char)b);
                if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n") { break; }
            }
            return head.ToString().TrimEnd();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// A self-signed certificate for CN=127.0.0.1, built with Mono.Security and handed over as
        /// PKCS#12 so that the key comes with it.
        /// </summary>
        private static X509Certificate2 CreateCertificate()
        {
            RSACryptoServiceProvider key = new RSACryptoServiceProvider(2048);
            byte[] serial = Guid.NewGuid().ToByteArray();
            serial[0] &= 0x7F;
            Mono.Security.X509.X509CertificateBuilder builder = new Mono.Security.X509.X509CertificateBuilder(3)
            {
                SerialNumber = serial,
                IssuerName = "CN=127.0.0.1",
                SubjectName = "CN=127.0.0.1",
                NotBefore = DateTime.UtcNow.AddDays(-1),
                NotAfter = DateTime.UtcNow.AddYears(1),
                SubjectPublicKey = key,
                Hash = "SHA256"
            };
            Mono.Security.X509.PKCS12 pkcs12 = new Mono.Security.X509.PKCS12 { Password = "ucm" };
            pkcs12.AddCertificate(new Mono.Security.X509.X509Certificate(builder.Sign(key)));
            pkcs12.AddPkcs8ShroudedKeyBag(key);
            return new X509Certificate2(pkcs12.GetBytes(), "ucm");
        }
    }
}
