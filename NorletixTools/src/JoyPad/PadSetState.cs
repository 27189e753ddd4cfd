/*
 * Merges keyboard keys and up to four pads into one set of per-frame flags: directions, the action
 * buttons a and b, PS, mute, escape, and the left stick. Each Update clears the flags and loads
 * the keyboard state into the shared pad's bitmask. It then reads every pad through that same pad
 * object, so the keyboard bits count through the same properties. The two beforeNothing flags
 * describe the reading before the current one.
 */
using System;
using System.Windows.Forms;

namespace Norletix.Tools.JoyPad
{
    class PadSetState
    {
        public bool up = false;
        public bool down = false;
        public bool left = false;
        public bool right = false;
        public bool a = false;
        public bool b = false;
        public float leftJoyX = 0;
        public float leftJoyY = 0;
        public bool ps = false;
        public bool mute = false;
        public bool esc = false;
        /// <summary>
        /// Set at the start of Update from the previous values, so they tell whether the last
        /// reading had nothing pressed.
        /// </summary>
        public bool beforeNothingArrow = false;
        public bool beforeNothingButton = false;
        /// <summary>
        /// When true, Circle and Square feed b, and Cross and Triangle feed a.
        /// </summary>
        public bool swapAB = false;

        /// <summary>
        /// Whether pads and keys are read while no form of this application is active.
        /// </summary>
        public bool enablePadInactive = true;
        public bool enableKeyboardInactive = false;

        private JoyPad pad = new JoyPad(0);
        public PadSetState()
        {
            pad.Init();
        }
        public void Update()
        {
            if (!a && !b && !ps && !mute && !esc)
            {
                // 休憩
                beforeNothingButton = true;
            }
            else
            {
                beforeNothingButton = false;
            }
            // The stick counts as idle below 0.1 on both axes, so 0.05 and -0.08 are idle but 0.12
            // is not.
            if (!up && !down && !left && !right && Math.Abs(leftJoyX) < 0.1 && Math.Abs(leftJoyY) < 0.1)
            {
                // 休憩
                beforeNothingArrow = true;
            }
            else
            {
                beforeNothingArrow = false;
            }
            up = false;
            down = false;
            left = false;
            right = false;
            a = false;
            b = false;
            ps = false;
            mute = false;
            esc = false;
            leftJoyX = 0;
            leftJoyY = 0;

            // The keyboard is read before the pads because the pad properties below read the mask
            // it sets.
            UpdateKeyboard();

            // フォーカスが無くても反応させるか
            if (Form.ActiveForm == null && !enablePadInactive)
            {
                // This return skips the pad loop, so any keyboard bits set above never become
                // flags and every flag stays false.
                return;
            }

            // Reads at most four pads, and pad 0 even with no device, so the keyboard mask is read.
            // A failure on one pad is ignored, and the other pads still count.
            for (int padNumber = 0; padNumber < Math.Max(1, Math.Min(4, JoyPad.GetDeviceNumber())); ++padNumber)
            {
                try
                {
                    pad.SetPadNumber(padNumber);
                    // A failed read resets the pad to neutral, leaving only the keyboard bits for
                    // this id.
                    pad.Update();

                    if (swapAB)
                    {
                        b |= pad.ButtonCircle | pad.ButtonSquare;
                        a |= pad.ButtonCross | pad.ButtonTriangle;
                    }
                    else
                    {
                        a |= pad.ButtonCircle | pad.ButtonSquare;
                        b |= pad.ButtonCross | pad.ButtonTriangle;
                    }
                    up |= pad.ButtonUP;
                    down |= pad.ButtonDOWN;
                    left |= pad.ButtonLEFT;
                    right |= pad.ButtonRIGHT;

                    ps |= pad.ButtonPS;
                    mute |= pad.ButtonMUTE;
                    esc |= pad.Button16;

                    // Keeps the value with the largest magnitude across pads, so -0.3 on pad 0 and
                    // 0.8 on pad 1 give 0.8.
                    var x = pad.LeftStickX;
                    if (Math.Abs(x) > Math.Abs(leftJoyX))
                    {
                        leftJoyX = x;
                    }
                    var y = pad.LeftStickY;
                    if (Math.Abs(y) > Math.Abs(leftJoyY))
                    {
                        leftJoyY = y;
                    }

                }
                catch (Exception)
                {
                    // なにもしない
                }
            }
        }

        private bool IsOn(Keys key)
        {
            return pad.IsKeyboardDown((int)key);
        }

        /// <summary>
        /// Resets first so that keys released since the last call turn off. Several keys can map to
        /// one bit.
        /// </summary>
        private void UpdateKeyboard()
        {
            pad.KeyboardReset();

            // フォーカスが無くても反応させるか
            if (Form.ActiveForm == null && !enableKeyboardInactive)
            {
                return;
            }

            if (IsOn(Keys.Up) || IsOn(Keys.W))
            {
                pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_UP, true);
            }
            if (IsOn(Keys.Down) || IsOn(Keys.S))
            {
                pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_DOWN, true);
            }
            if (IsOn(Keys.Left) || IsOn(Keys.A))
            {
                pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_LEFT, true);
            }
            if (IsOn(Keys.Right) || IsOn(Keys.D))
            {
                pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_RIGHT, true);
            }

            // Enter, Space, M and J press Circle, which Update turns into a, or into b when swapAB
            // is on.
            if (IsOn(Keys.M) || IsOn(Keys.J) || IsOn(Keys.Return) || IsOn(Keys.Space))
            {
                pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_Circle, true);
            }
            if (IsOn(Keys.N) || IsOn(Keys.K) || IsOn(Keys.Back) || IsOn(Keys.Delete) || IsOn(Keys.Tab))
            {
                pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_Cross, true);
            }
            if (IsOn(Keys.F5))
            {
                pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_MUTE, true);
            }
            if (IsOn(Keys.F12))
            {
                pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_PS, true);
            }
            // Escape sets bit 16, which Button16 turns into esc. ButtonR3 reads the same bit.
            if (IsOn(Keys.Escape))
            {
                pad.KeyboardSet(CrossPad.KEYBOARD_BUTTON_16, true);
            }
        }
    }
}
