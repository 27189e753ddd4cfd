using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Norletix.Tools.JoyPad;
using Norletix.Tools.tools.util;
using Xunit;

namespace Tests.Tools
{
    /// <summary>Pads and keys are pressed by writing the input file of the native stand-ins.</summary>
    public class PadTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts with an empty device file
        /// and no key or pad is present until Press writes one.
        /// </summary>
        private readonly EnvironmentFile input = new EnvironmentFile("INPUT_DEVICES_FILE", "");

        public void Dispose() => input.Dispose();

        /// <summary>
        /// Overwrites the whole file, so each call describes every device at once and drops the
        /// earlier lines.
        /// </summary>
        private void Press(string text) => input.Write(text);

        /// <summary>
        /// Order is up, right, down, left.
        /// </summary>
        private static bool[] Directions(CrossPad pad) => new[] { pad.ButtonUP, pad.ButtonRIGHT, pad.ButtonDOWN, pad.ButtonLEFT };

        [Fact]
        public void FirstPadIsFoundAndReadsButtonsSticksTriggerPovAndKeyboardBits()
        {
            // Mask 0x5 sets bits 0 and 2, read as Button1 and Button(3), and pov 4500 lights up
            // and right. The axes map 0 to -1, 32767 to 0 and 65535 to 1, here as left X, left Y,
            // trigger, right Y and right X. The pad sits at index 2 yet is the first one found.
            Press("key 27\npad 2 0x5 4500 0 65535 0 32767 65535\n");
            JoyPad pad = JoyPad.GetFirstDevice();
            Assert.True(pad.Update());
            Assert.True(pad.Button1 && pad.Button(3) && pad.ButtonSquare && pad.ButtonCircle);
            Assert.False(pad.Button2 || pad.Button(0));
            Assert.Equal(new[] { true, true, false, false }, Directions(pad));
            Assert.Equal(-1f, pad.LeftStickX);
            Assert.Equal(1f, pad.LeftStickY, 3);
            Assert.Equal(-1f, pad.Trigger);
            Assert.Equal(0f, pad.RightStickY);
            Assert.Equal(1f, pad.RightStickX, 3);

            // Setting true ORs the given flags in; setting false clears only the flags named.
            pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_DOWN | CrossPad.KEYBOARD_BUTTON_Cross, true);
            Assert.True(pad.ButtonDOWN && pad.ButtonCross);
            pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_Cross, false);
            Assert.True(pad.ButtonDOWN && !pad.ButtonCross);
            // Each keyboard flag is a button of its own: Escape's button 16 is not PS too.
            pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_16 | CrossPad.KEYBOARD_BUTTON_9, true);
            Assert.True(pad.Button16 && pad.ButtonSHARE);
            Assert.False(pad.ButtonPS || pad.ButtonPANEL);
            // Clears the keyboard-set buttons before the keyboard-key checks below.
            pad.KeyboardReset();

            // Reads the key 27 line written above; 27 is the value of Keys.Escape.
            Assert.True(pad.IsKeyboardDown((int)Keys.Escape));
            Assert.False(pad.IsKeyboardDown((int)Keys.Enter));

            // A line may stop after the pov value: 22500 lights down and left.
            Press("pad 2 0 22500");
            pad.Update();
            Assert.Equal(new[] { false, false, true, true }, Directions(pad));

            // Unplugged: the pad reads idle again.
            Press("");
            Assert.False(pad.Update());
            Assert.Equal(new[] { false, false, false, false }, Directions(pad));
            Assert.False(pad.Button1);
            Assert.Equal(0f, pad.LeftStickX);
            Assert.False(pad.IsKeyboardDown((int)Keys.Escape));
            Assert.Null(JoyPad.GetFirstDevice());
        }

        [Fact]
        public void PadStateStopsAtTheFirstPadWithAButtonKeepingEarlierTriggers()
        {
            // Pad 0 has no button but an axis that sets RT. Pad 1's mask 0x2 lands in
            // buttonState[2] and ends the scan, so pad 2's 0x4 never sets buttonState[3].
            Press("pad 0 0 65535 32767 32767 0\npad 1 0x2\npad 2 0x4\n");
            var state = new PadConfigPadState();
            Assert.True(state.IsInitialState());
            state.SetPadState(new JoyPad());
            Assert.True(state.RT);
            Assert.True(state.buttonState[2]);
            Assert.False(state.buttonState[3]);
            Assert.False(state.IsInitialState());
        }

        [Fact]
        public void TextBoxCapturesTheHeldCombinationAndEscapeBringsBackThePreviousOne()
        {
            Ui.Run(() =>
            {
                var previous = new PadConfigPadState();
                previous.buttonState[2] = true;
                var box = new PadConfigTextBox();
                box.SetPadState(previous);
                var form = new Form();
                form.Controls.Add(box);
                form.Show();

                // Entering, called here through reflection, turns the box yellow and starts
                // polling the pads.
                Ui.Call(box, "padConfigTextBox_Enter", box, EventArgs.Empty);
                Assert.Equal(System.Drawing.Color.Yellow, box.BackColor);
                Ui.Pump(300);
                Press("pad 0 0x5");
                // Mask 0x5 is shown as BT1 + BT3, the same one-based numbering as Button(n).
                Ui.PumpUntil(() => box.Text == "BT1 + BT3");

                // Escape ends the capture and restores the state set before, which displays as
                // BT2.
                Ui.Call(box, "padConfigTextBox_KeyUp", box, new KeyEventArgs(Keys.Escape));
                Ui.Pump(300);
                Assert.Equal("BT2", box.Text);
                Assert.Same(previous, box.GetPadState());

                // Left and entered again within one poll: only the new capture runs, and it waits
                // for the buttons held on entry to be released.
                Press("");
                Ui.Call(box, "padConfigTextBox_Enter", box, EventArgs.Empty);
                Ui.Pump(300);
                Ui.Call(box, "padConfigTextBox_Leave", box, EventArgs.Empty);
                Press("pad 0 0x5");
                Ui.Call(box, "padConfigTextBox_Enter", box, EventArgs.Empty);
                // Buttons 0x5 were held on entry and never released, so the capture records
                // nothing.
                Ui.Pump(1000);
                Assert.Equal("BT2", box.Text);
                Ui.Call(box, "padConfigTextBox_Leave", box, EventArgs.Empty);
                form.Close();
            });
        }

        [Fact]
        public void DelayWaitsAndEachFrameWaitsForItsTime()
        {
            var watch = Stopwatch.StartNew();
            TimeUtil.Delay(50).Wait();
            Assert.True(watch.ElapsedMilliseconds >= 45);

            var frames = new TimeUtil(10);
            watch.Restart();
            // Ten per TimeUtil gives about 100 ms a frame: two waits take at least 190 ms.
            Assert.True(frames.waitNextFrame().Result);
            Assert.True(frames.waitNextFrame().Result);
            Assert.True(watch.ElapsedMilliseconds >= 190);
        }
    }
}
