using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using BatteryGadget;
using BatteryMonitor;
using Xunit;

namespace Tests.Gadget
{
    public class MonitorModeTests
    {
        private const string Devices = @"[
  { ""name"": ""Keyboard"", ""connected"": true, ""level"": 90 },
  { ""name"": ""Keyboard"", ""connected"": true, ""level"": 40 },
  { ""name"": ""Earbuds"", ""connected"": false, ""level"": 70 },
  { ""name"": ""Speaker"", ""connected"": true, ""level"": null },
  { ""name"": ""Gamepad"", ""connected"": true, ""level"": 55 }
]";

        [Fact]
        public void MonitorDevicesBecomeRowsAndFollowEditsOfTheFile()
        {
            Regedit.SetReg();
            string file = Ui.TempFile(Devices);
            using (var server = new MonitorServer(9876, file))
            {
                server.Start();
                Ui.Run(() =>
                {
                    MainForm form = Gadget.Start(settings => settings.SetBoolean("STAND_ALONE_MODE", false));
                    Ui.PumpUntil(() => Gadget.VisibleRows(form).Length > 0);
                    // Earbuds is disconnected and Speaker has no level, so by the default rules
                    // only three rows appear, the two Keyboards in file order.
                    Assert.Equal(new[] { "Keyboard 90%", "Keyboard 40%", "Gamepad 55%" }, Gadget.RowTexts(form));

                    // MonitorServer reads the file again at each request, so editing it is enough
                    // for the next poll to see 15; the wait allows up to 12 seconds.
                    File.WriteAllText(file, Devices.Replace("55", "15"));
                    Ui.PumpUntil(() => Gadget.RowTexts(form)[2] == "Gamepad 15%", 12000);
                    form.Close();
                });
            }
            File.Delete(file);
        }

        /// <summary>Answers the client's one request with the given status and body.</summary>
        private static BluetoothBatteryInfo[] AskWith(HttpStatusCode status, string body)
        {
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:9876/");
                listener.Start();
                var answered = new Thread(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = (int)status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });
                answered.Start();
                // The listener thread serves exactly one request, so Join returns once the
                // client's call has been answered.
                BluetoothBatteryInfo[] result = new BluetoothBatteryMonitorClient().GetBluetoothBatteryInfoArray().Result;
                answered.Join();
                return result;
            }
        }

        [Fact]
        public void ClientGivesAnEmptyArrayForEveryFailureAndKeepsANullLevelAtMinusOne()
        {
            Assert.Empty(AskWith(HttpStatusCode.InternalServerError, @"{""devices"": [{""name"": ""A""}]}"));
            Assert.Empty(AskWith(HttpStatusCode.OK, @"{""version"": ""1""}"));
            // Nothing listens on the port now, so this case covers a failed connection.
            Assert.Empty(new BluetoothBatteryMonitorClient().GetBluetoothBatteryInfoArray().Result);

            BluetoothBatteryInfo device = Assert.Single(AskWith(HttpStatusCode.OK, @"{""devices"": [{""name"": ""A"", ""level"": null}]}"));
            // A null level becomes -1, the value the display rules treat as having no level.
            Assert.Equal(-1, device.level);
        }
    }
}
