// Replacement for the two web services the app calls: the sheet-to-JSON script and the item
// price service, behind an HTTPS proxy on 127.0.0.1 that issues its own certificates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Server
{
    internal static class Program
    {
        static string mData;
        static X509Certificate2 mCa;
        static readonly Dictionary<string, X509Certificate2> mCerts = new Dictionary<string, X509Certificate2>();

        static int Main(string[] args)
        {
            int port = 8118;
            mData = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "data");
            string caFile = Path.Combine(Path.GetTempPath(), "romhelper-ca.pem");
            for (int i = 0; i < args.Length - 1; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": mData = args[i + 1]; break;
                    case "--ca": caFile = args[i + 1]; break;
                }
            }

            mCa = CreateCa();
            File.WriteAllText(caFile + ".tmp", mCa.ExportCertificatePem());
            File.Move(caFile + ".tmp", caFile, true);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("server: listening on 127.0.0.1:" + port + ", data " + Path.GetFullPath(mData) + ", CA " + caFile);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        static X509Certificate2 CreateCa()
        {
            var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=ROMHelper test proxy CA", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        }

        static X509Certificate2 CertificateFor(string host)
        {
            lock (mCerts)
            {
                if (!mCerts.TryGetValue(host, out var cert))
                {
                    var key = RSA.Create(2048);
                    var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    var names = new SubjectAlternativeNameBuilder();
                    names.AddDnsName(host);
                    request.CertificateExtensions.Add(names.Build());
                    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                    request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(mCa, true, false));
                    var issued = request.Create(mCa, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), RandomNumberGenerator.GetBytes(16));
                    cert = X509CertificateLoader.LoadPkcs12(issued.CopyWithPrivateKey(key).Export(X509ContentType.Pkcs12), null);
                    mCerts[host] = cert;
                }
                return cert;
            }
        }

        static async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    var head = await ReadHead(stream);
                    if (head == null)
                    {
                        return;
                    }
                    var requestLine = head[0].Split(' ');
                    if (requestLine[0] == "CONNECT")
                    {
                        string host = requestLine[1].Split(':')[0];
                        await Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n", null);
                        var ssl = new SslStream(stream);
                        await ssl.AuthenticateAsServerAsync(CertificateFor(host));
                        while ((head = await ReadHead(ssl)) != null)
                        {
                            await Answer(ssl, host, head[0].Split(' ')[1]);
                        }
                    }
                    else
                    {
                        // A plain http request through the proxy names the whole URL.
                        var url = new Uri(requestLine[1]);
                        await Answer(stream, url.Host, url.PathAndQuery);
                    }
                }
                catch (Exception e) when (e is IOException || e is System.Security.Authentication.AuthenticationException)
                {
                }
            }
        }

        /// <summary>The request line and headers, or null at the end of the stream.</summary>
        static async Task<List<string>> ReadHead(Stream stream)
        {
            var bytes = new List<byte>();
            var one = new byte[1];
            while (bytes.Count < 4 || !(bytes[^4] == '\r' && bytes[^3] == '\n' && bytes[^2] == '\r' && bytes[^1] == '\n'))
            {
                if (await stream.ReadAsync(one, 0, 1) == 0)
                {
                    return null;
                }
                bytes.Add(one[0]);
            }
            return Encoding.ASCII.GetString(bytes.ToArray()).Split("\r\n").Where(l => l.Length > 0).ToList();
        }

        static async Task Write(Stream stream, string head, byte[] body)
        {
            var bytes = Encoding.ASCII.GetBytes(head);
            await stream.WriteAsync(bytes, 0, bytes.Length);
            if (body != null)
            {
                await stream.WriteAsync(body, 0, body.Length);
            }
            await stream.FlushAsync();
        }

        static async Task Answer(Stream stream, string host, string pathAndQuery)
        {
            int status = 200;
            string type = "application/json";
            byte[] body;
            try
            {
                body = Route(host, pathAndQuery, ref type);
            }
            catch (IOException e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                status = 404;
                type = "text/plain";
                body = Encoding.UTF8.GetBytes("Not Found");
            }
            Console.WriteLine("server: " + status + " " + host + pathAndQuery);
            await Write(stream, "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: " + type +
                                "\r\nContent-Length: " + body.Length + "\r\n\r\n", body);
        }

        static byte[] Route(string host, string pathAndQuery, ref string type)
        {
            var path = Uri.UnescapeDataString(pathAndQuery.Split('?')[0]);
            var query = Query(pathAndQuery);
            if (host == "script.google.com" && Regex.IsMatch(path, "^/macros/s/[^/]+/exec$"))
            {
                // The sheet is sent here at once with status 200, whereas the Apps Script exec
                // endpoint first answers with a redirect to another Google host.
                return Encoding.UTF8.GetBytes(Sheet(Get(query, "sheetID"), Get(query, "sheetName")));
            }
            if (host == "www.romexchange.com" && path == "/api")
            {
                return Encoding.UTF8.GetBytes(Exchange.Search(Path.Combine(mData, "exchange.json"), Get(query, "item") ?? "",
                    Get(query, "exact") == "true", Get(query, "range") ?? "week"));
            }
            type = path.EndsWith(".png") ? "image/png" : "application/octet-stream";
            return File.ReadAllBytes(SafePath(Path.Combine(mData, "files"), host + path));
        }

        static Dictionary<string, string> Query(string pathAndQuery)
        {
            int i = pathAndQuery.IndexOf('?');
            var query = new Dictionary<string, string>();
            if (i >= 0)
            {
                foreach (var pair in pathAndQuery.Substring(i + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split('=', 2);
                    query[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
                }
            }
            return query;
        }

        static string Get(Dictionary<string, string> query, string key)
        {
            return query.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>A file under the folder; names that climb out of it are not found.</summary>
        static string SafePath(string folder, string relative)
        {
            var root = Path.GetFullPath(folder) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(Path.Combine(root, relative.TrimStart('/')));
            if (!full.StartsWith(root))
            {
                throw new FileNotFoundException(relative);
            }
            return full;
        }

        /// <summary>data/sheets/ID/NAME.csv as {"rows":[{column: value}]}; numbers stay numbers.</summary>
        static string Sheet(string sheetId, string sheetName)
        {
            if (sheetId == null || sheetName == null)
            {
                throw new FileNotFoundException("sheet");
            }
            var lines = Csv.Parse(File.ReadAllText(SafePath(Path.Combine(mData, "sheets"), sheetId + "/" + sheetName + ".csv")));
            var rows = new JsonArray();
            foreach (var cells in lines.Skip(1))
            {
                var row = new JsonObject();
                for (int i = 0; i < lines[0].Count; i++)
                {
                    string cell = i < cells.Count ? cells[i] : "";
                    row[lines[0][i]] = Regex.IsMatch(cell, @"^-?\d+(\.\d+)?$")
                        ? JsonValue.Create(double.Parse(cell, CultureInfo.InvariantCulture))
                        : JsonValue.Create(cell);
                }
                rows.Add(row);
            }
            return new JsonObject { ["rows"] = rows }.ToJsonString();
        }
    }

    internal static class Csv
    {
        /// <summary>Comma-separated lines; a quoted cell may hold commas, line breaks and doubled quotes.</summary>
        public static List<List<string>> Parse(string text)
        {
            var lines = new List<List<string>>();
            var line = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        cell.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    line.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\n')
                {
                    line.Add(cell.ToString());
                    cell.Clear();
                    lines.Add(line);
                    line = new List<string>();
                }
                else if (c != '\r')
                {
                    cell.Append(c);
                }
            }
            if (cell.Length > 0 || line.Count > 0)
            {
                line.Add(cell.ToString());
                lines.Add(line);
            }
            return lines;
        }
    }
}
