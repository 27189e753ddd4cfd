/*
 * Gives the tests one shared UI thread and a desktop-like host. The static constructor makes sure
 * the Run registry key exists, starts trayer and waits for an X11 tray owner, then starts an STA
 * background thread that runs queued actions one at a time. Run posts work there and blocks until
 * it ends, rethrowing any failure. The pumping helpers and Answer are meant to run inside such
 * work. Tests run one after another because they share this thread and the process environment.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs every test's forms on one UI thread, as a program has, and gives the host what every
    /// Windows desktop has: the Run key in the user's registry and a system tray (trayer).
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Unbounded and drained only by the UI thread, so actions run in the order they were
        /// added.
        /// </summary>
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public static readonly string SettingFile = AppDomain.CurrentDomain.BaseDirectory + "setting.xml";

        static Ui()
        {
            // CreateSubKey opens the key if it exists and creates it otherwise; Close frees the
            // handle at once.
            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").Close();
            Process tray = Process.Start(new ProcessStartInfo("trayer") { UseShellExecute = false });
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => tray.Kill();
            IntPtr display = XOpenDisplay(null);
            IntPtr selection = XInternAtom(display, "_NET_SYSTEM_TRAY_S0", false);
            // XOpenDisplay(null) uses the DISPLAY variable. A tray is up once some client owns the
            // _NET_SYSTEM_TRAY_S0 selection, which is polled for up to 15 seconds.
            if (!SpinWait.SpinUntil(() => XGetSelectionOwner(display, selection) != IntPtr.Zero, 15000))
                throw new TimeoutException("trayer gave no system tray");
            var thread = new Thread(() =>
            {
                // GetConsumingEnumerable blocks while the queue is empty; as a background thread
                // it does not keep the test process alive.
                foreach (Action action in queue.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            // Windows Forms expects its UI thread to be a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(string name);

        [DllImport("libX11")]
        private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

        [DllImport("libX11")]
        private static extern IntPtr XGetSelectionOwner(IntPtr display, IntPtr selection);

        /// <summary>
        /// Blocks the caller until the action has run on the UI thread, and rethrows any exception
        /// from it here with its original stack trace. Calling it from the UI thread itself would
        /// wait forever, since the queued action could never run.
        /// </summary>
        public static void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Handles the UI thread's messages until the condition holds.</summary>
        public static void PumpUntil(Func<bool> condition, int timeoutMilliseconds = 15000)
        {
            var watch = Stopwatch.StartNew();
            // A condition that is already true returns without pumping; the timeout is checked
            // before each round of messages and each 10 ms sleep.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMilliseconds) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs show, which opens a modal form of type T; once it is visible, answer sets it and
        /// presses a button. Message boxes shown meanwhile are closed.
        /// </summary>
        public static void Answer<T>(Action show, Action<T> answer) where T : Form
        {
            bool answered = false;
            Exception error = null;
            // A Windows Forms timer ticks through the message loop, so its ticks run inside the
            // modal loop that show starts.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Copied first, because closing a form changes OpenForms while it is being
                    // walked.
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // Only the first visible T is answered. If answer throws, the dialog is
                        // closed so that show can return, and the error is rethrown afterwards.
                        if (open is T dialog && dialog.Visible && !answered)
                        {
                            answered = true;
                            try { answer(dialog); }
                            catch (Exception failure) { error = failure; dialog.Close(); }
                        }
                        else if (open.GetType().Name.Contains("MessageBox"))
                        {
                            open.Close();
                        }
                    }
                };
                timer.Start();
                show();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            // Fails when show returned without a T ever becoming visible.
            Assert.True(answered);
        }

        public static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            PumpUntil(() => watch.ElapsedMilliseconds >= milliseconds);
        }

        public static string TempFile(string text)
        {
            // GetTempFileName already creates an empty file, which WriteAllText then overwrites.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// GetField returns null for a missing name, which then becomes a NullReferenceException.
        /// </summary>
        public static object Get(object target, string field) =>
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        /// <summary>
        /// Exceptions thrown by the method arrive wrapped in TargetInvocationException.
        /// </summary>
        public static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(target, args);
    }

    /// <summary>A temporary file that an environment variable names while a test runs.</summary>
    internal sealed class EnvironmentFile : IDisposable
    {
        private readonly string variable;

        /// <summary>
        /// Sets the variable for this process only, pointing it at a new temp file that holds text.
        /// </summary>
        public EnvironmentFile(string variable, string text)
        {
            this.variable = variable;
            Path = Ui.TempFile(text);
            Environment.SetEnvironmentVariable(variable, Path);
        }

        public string Path { get; }

        public void Write(string text) => File.WriteAllText(Path, text);

        public void Dispose()
        {
            // Clears the variable and removes the file, so the next test starts with neither.
            Environment.SetEnvironmentVariable(variable, null);
            File.Delete(Path);
        }
    }
}
