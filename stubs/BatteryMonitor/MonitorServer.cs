// Stand-in for Bluetooth Battery Monitor, a separate Windows program (a server) whose local API
// the gadget polls in monitor mode. Like that program it serves only when its registry key
// (HKCU\SOFTWARE\Luculent Systems\Bluetooth Battery Monitor\ApiServer) has a port value, and
// listens on that port on 127.0.0.1. GET /devices answers the devices of a JSON file, read again
// at each request; any other path answers 404.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace BatteryMonitor
{
    public sealed class MonitorServer : IDisposable
    {
        private const string ApiServerKey = @"SOFTWARE\Luculent Systems\Bluetooth Battery Monitor\ApiServer";

        private readonly HttpListener listener = new HttpListener();
        private readonly string devicesFile;

        public MonitorServer(int port, string devicesFile)
        {
            this.devicesFile = devicesFile;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>The port value of the API server's key, or null when there is none.</summary>
        public static int? ReadPort()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ApiServerKey))
            {
                return key?.GetValue("port") as int?;
            }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 404;
            string body = "";
            if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/devices")
            {
                try
                {
                    body = DevicesReply();
                    status = 200;
                }
                catch (Exception e)
                {
                    body = e.Message;
                    status = 500;
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The file holds an array of devices with name, connected, level (null when unknown), icon
        /// and extra; each is reported as last updated when the file was last written.
        /// </summary>
        private string DevicesReply()
        {
            JArray devices = JArray.Parse(File.ReadAllText(devicesFile));
            int secsSinceUpdate = (int)(DateTime.UtcNow - File.GetLastWriteTimeUtc(devicesFile)).TotalSeconds;
            foreach (JObject device in devices)
            {
                device["secs_since_update"] = secsSinceUpdate;
            }
            return new JObject { ["version"] = "stand-in", ["devices"] = devices }.ToString();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
