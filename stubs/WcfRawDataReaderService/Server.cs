// Stand-in for the host link of the maker's WcfRawDataReaderService library, which is not to be
// had: one host connection on a TCP port of 127.0.0.1, one request a line, one JSON reply a line.
namespace WcfRawDataReaderService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text.Json;
    using System.Text.Json.Serialization;

    public static class Server
    {
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            // MS1 scans carry a NaN precursor m/z.
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        };

        /// <summary>
        /// Serves one host on the TCP port that address names, and returns when it disconnects.
        /// </summary>
        public static void Start(string address, RemoteSideReaderService service)
        {
            var listener = new TcpListener(IPAddress.Loopback, Int32.Parse(address));
            listener.Start();
            using (var client = listener.AcceptTcpClient())
            {
                listener.Stop();
                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                string request;
                while ((request = reader.ReadLine()) != null)
                    writer.WriteLine(Reply(request, service));
            }
        }

        /// <summary>
        /// Requests: "open base64-parameters file path", "next" and "close".
        /// </summary>
        static string Reply(string request, RemoteSideReaderService service)
        {
            var reply = new Dictionary<string, object>();
            try
            {
                var words = request.Split(' ', 3);
                switch (words[0])
                {
                    case "open":
                        service.Open(words[2], Convert.FromBase64String(words[1]));
                        reply["requiresBackgroundProcessing"] = service.RequiresBackgroundProcessing;
                        break;
                    case "next":
                        reply["scan"] = service.MoveNext() ? service.CurrentScan : null;
                        break;
                    case "close":
                        service.Close();
                        break;
                    default:
                        throw new InvalidOperationException("Unknown request: " + words[0]);
                }
            }
            catch (Exception ex)
            {
                reply["error"] = ex.Message;
            }

            reply["details"] = service.TakeConversionDetails();
            return JsonSerializer.Serialize(reply, JsonOptions);
        }
    }
}
