// Stand-in for the update server that UpdateService's WebUpdateChannel checks and downloads
// from. It listens on the loopback address only and serves the files of one folder, in which
// each channel is a subfolder: <folder>\<channel>\uploads\update_01.s10su lists the updates and
// the update files sit beside it. It answers HEAD and GET; a missing file gets 404 and any other
// method 405.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TalbeRia.UpdateServer
{
    public sealed class UpdateServer : IDisposable
    {
        private readonly string _root;
        private readonly TcpListener _listener;

        /// <summary>
        /// Starts serving the folder on the given loopback port; port 0 takes a free one.
        /// </summary>
        public UpdateServer(string root, int port = 0)
        {
            _root = Path.GetFullPath(root);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Address = new Uri($"http://localhost:{((IPEndPoint)_listener.LocalEndpoint).Port}/");
            Task.Run(AcceptLoop);
        }

        /// <summary>
        /// The address to give the program as its update address.
        /// </summary>
        public Uri Address { get; }

        public void Dispose()
        {
            _listener.Stop();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }

                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII, false, 1024, true);
                var requestLine = reader.ReadLine();
                // The headers are read and not needed.
                for (var line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                {
                }

                var parts = requestLine?.Split(' ');
                if (parts == null || parts.Length < 2)
                {
                    return;
                }

                var method = parts[0];
                if (method != "GET" && method != "HEAD")
                {
                    Respond(stream, 405, "Method Not Allowed", null, false);
                    return;
                }

                var path = Uri.UnescapeDataString(parts[1].Split('?')[0]).TrimStart('/');
                var file = Path.Combine(_root, path.Replace('/', Path.DirectorySeparatorChar));
                if (!File.Exists(file))
                {
                    Respond(stream, 404, "Not Found", null, false);
                    return;
                }

                Respond(stream, 200, "OK", File.ReadAllBytes(file), method == "HEAD");
            }
        }

        private static void Respond(Stream stream, int status, string reason, byte[] body, bool headOnly)
        {
            body = body ?? new byte[0];
            var header = $"HTTP/1.1 {status} {reason}\r\nContent-Type: application/octet-stream\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
            var bytes = Encoding.ASCII.GetBytes(header);
            stream.Write(bytes, 0, bytes.Length);
            if (!headOnly)
            {
                stream.Write(body, 0, body.Length);
            }

            stream.Flush();
        }
    }
}
