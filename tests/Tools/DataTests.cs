/*
 * Covers the storage helpers: SaveData values saved to a file by SaveDataManager and read back,
 * and window place and size kept under a name prefix. It also covers SettingLoader's keyed text
 * format and Logger's time-stamped lines. Reads of absent keys, broken files and missing files
 * must return defaults rather than throw.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Norletix.Tools.Data;
using Xunit;

namespace Tests.Tools
{
    public class DataTests
    {
        [Fact]
        public void SaveDataRoundTripsEveryTypeThroughTheXmlFile()
        {
            string path = Path.GetTempFileName();
            var data = new SaveData();
            // The same key holds an int and a string at once, so each value type is stored apart.
            data.SetInt("k", 7);
            data.SetString("k", "seven");
            // 2^40 = 1099511627776 is beyond int range, so it checks that longs keep all their
            // bits.
            data.SetLong("long", 1L << 40);
            data.SetBoolean("flag", true);
            data.SetFloat("float", 1.5f);
            data.SetDouble("double", 2.25);
            data.SetStringList("list", new[] { "a", "b" });
            SaveDataManager.Save(data, path);

            SaveData loaded = SaveDataManager.Load(path);
            Assert.Equal(7, loaded.GetInt("k"));
            Assert.Equal("seven", loaded.GetString("k"));
            Assert.Equal(1L << 40, loaded.GetLong("long"));
            Assert.True(loaded.GetBoolean("flag"));
            Assert.Equal(1.5f, loaded.GetFloat("float"));
            Assert.Equal(2.25, loaded.GetDouble("double"));
            Assert.Equal(new[] { "a", "b" }, loaded.GetStringList("list"));
            // Missing keys read as -1 for ints and as an empty list for string lists.
            Assert.Equal(-1, loaded.GetInt("none"));
            Assert.Empty(loaded.GetStringList("none"));

            File.WriteAllText(path, "<broken");
            // An unparseable file loads as empty data instead of throwing.
            Assert.Equal(-1, SaveDataManager.Load(path).GetInt("k"));
            File.Delete(path);
            Assert.Equal("", SaveDataManager.Load(path).GetString("k"));
        }

        [Fact]
        public void WindowPlaceIsRestoredAndAWindowOffEveryScreenComesBackAt320And240()
        {
            Ui.Run(() =>
            {
                var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 120), ClientSize = new Size(150, 90) };
                var data = new SaveData();
                // Stored under the prefix W, as the W_posx key used below shows.
                data.SetWindowPosition("W", form);
                data.SetWindowSize("W", form);
                form.Close();

                var restored = new Form { StartPosition = FormStartPosition.Manual };
                data.RestoreWindowPosition("W", restored);
                data.RestoreWindowSize("W", restored);
                Assert.Equal(new Point(100, 120), restored.Location);
                Assert.Equal(new Size(150, 90), restored.ClientSize);

                data.SetInt("W_posx", -5000);
                data.RestoreWindowPosition("W", restored);
                // x = -5000 lies off every screen, so restoring falls back to (320, 240).
                Assert.Equal(new Point(320, 240), restored.Location);
                restored.Dispose();
            });
        }

        [Fact]
        public void SettingLoaderReadsKeyedEntriesLaterDuplicatesWinAndAFailedLoadClears()
        {
            // Each entry is a "#[key] comment" line followed by a value line. width appears twice
            // and the later 800 wins, and " True " with spaces still reads as true.
            string path = Ui.TempFile("#[width] px\n640\n#[title] text\nHello world\n#[on] flag\n True \n#[width] again\n800\n");
            Assert.True(SettingLoader.load(path));
            Assert.Equal(800, SettingLoader.getDataInt("width"));
            Assert.Equal("Hello world", SettingLoader.getDataString("title"));
            Assert.True(SettingLoader.getDataBoolean("on"));
            // The second argument is returned for a missing key.
            Assert.Equal(5, SettingLoader.getDataInt("none", 5));

            File.Delete(path);
            Assert.False(SettingLoader.load(path));
            // A failed load returns false and drops the data of the previous load, which is shared
            // class state.
            Assert.Null(SettingLoader.getDataString("title"));
        }

        [Fact]
        public void LoggerSavesItsTimestampedLines()
        {
            string path = Path.GetTempFileName();
            Logger.WriteLine("first");
            Logger.WriteLine("second");
            Logger.Save(path);
            // Logger is static, so lines from other tests may come first; only the last two are
            // checked.
            string[] lines = File.ReadAllText(path).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.EndsWith(" : first", lines[lines.Length - 2]);
            Assert.EndsWith(" : second", lines[lines.Length - 1]);
            // The first 19 characters are the timestamp, in yyyy/MM/dd HH:mm:ss form.
            Assert.True(DateTime.TryParseExact(lines[lines.Length - 1].Substring(0, 19), "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out _));
            File.Delete(path);
        }
    }
}
