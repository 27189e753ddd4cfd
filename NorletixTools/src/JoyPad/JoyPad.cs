/*
 * Reads Windows multimedia joystick state through winmm and exposes it as named buttons, a
 * four-way direction pad, and sticks scaled to about -1 to 1. Most buttons and all four directions
 * can also be pressed through a keyboard bitmask that the caller sets. CrossPad does the decoding:
 * every property reads the current JOYINFOEX copy, and most of them OR in bits of keyboardButtons.
 * JoyPad fills that copy. Its constructor prepares an unmanaged buffer once, SetPadNumber picks
 * the device id, and each Update either copies a fresh reading from the buffer or, when the device
 * cannot be read, resets every value to neutral. Device values stay as they are until Update runs
 * again.
 */
using System;
using System.Runtime.InteropServices;

namespace Norletix.Tools.JoyPad
{
    /// <summary>
    /// A base class with no device access of its own: Update returns false here, so the fields keep
    /// whatever a derived class or the caller put in them.
    /// </summary>
    public class CrossPad
    {
        /// <summary>
        /// Mirrors the winmm JOYINFOEX layout field by field and in order. Sequential layout with
        /// uint fields keeps the marshalled size and offsets the API expects, and dwSize must hold
        /// that size before a read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct JOYINFOEX
        {
            public uint dwSize;
            public uint dwFlags;
            /// <summary>
            /// These are raw axis positions from the driver. The stick and trigger properties below
            /// map each value with (v - 32767) / 32767.
            /// </summary>
            public uint dwXpos;
            public uint dwYpos;
            public uint dwZpos;
            public uint dwRpos;
            public uint dwUpos;
            public uint dwVpos;
            /// <summary>
            /// Bitmask of pressed buttons, with bit 0 for button 1, decoded with the JOY_BUTTONn
            /// masks.
            /// </summary>
            public uint dwButtons;
            public uint dwButtonNumber;
            /// <summary>
            /// Hat position in hundredths of a degree, as the JOY_POV constants show. Any value
            /// that the direction properties do not compare reads as no direction.
            /// </summary>
            public uint dwPOV;
            public uint dwReserved1;
            public uint dwReserved2;
        }
        /// <summary>
        /// Masks for dwButtons, one bit per button. The CHG values are equal to the masks of
        /// buttons 9 to 12.
        /// </summary>
        public const uint JOY_BUTTON1 = 0x00000001;
        public const uint JOY_BUTTON2 = 0x00000002;
        public const uint JOY_BUTTON3 = 0x00000004;
        public const uint JOY_BUTTON4 = 0x00000008;
        public const uint JOY_BUTTON1CHG = 0x00000100;
        public const uint JOY_BUTTON2CHG = 0x00000200;
        public const uint JOY_BUTTON3CHG = 0x00000400;
        public const uint JOY_BUTTON4CHG = 0x00000800;
        public const uint JOY_BUTTON5 = 0x00000010;
        public const uint JOY_BUTTON6 = 0x00000020;
        public const uint JOY_BUTTON7 = 0x00000040;
        public const uint JOY_BUTTON8 = 0x00000080;
        public const uint JOY_BUTTON9 = 0x00000100;
        public const uint JOY_BUTTON10 = 0x00000200;
        public const uint JOY_BUTTON11 = 0x00000400;
        public const uint JOY_BUTTON12 = 0x00000800;
        public const uint JOY_BUTTON13 = 0x00001000;
        public const uint JOY_BUTTON14 = 0x00002000;
        public const uint JOY_BUTTON15 = 0x00004000;
        public const uint JOY_BUTTON16 = 0x00008000;
        public const uint JOY_BUTTON17 = 0x00010000;
        public const uint JOY_BUTTON18 = 0x00020000;
        public const uint JOY_BUTTON19 = 0x00040000;
        public const uint JOY_BUTTON20 = 0x00080000;
        public const uint JOY_BUTTON21 = 0x00100000;
        public const uint JOY_BUTTON22 = 0x00200000;
        public const uint JOY_BUTTON23 = 0x00400000;
        public const uint JOY_BUTTON24 = 0x00800000;
        public const uint JOY_BUTTON25 = 0x01000000;
        public const uint JOY_BUTTON26 = 0x02000000;
        public const uint JOY_BUTTON27 = 0x04000000;
        public const uint JOY_BUTTON28 = 0x08000000;
        public const uint JOY_BUTTON29 = 0x10000000;
        public const uint JOY_BUTTON30 = 0x20000000;
        public const uint JOY_BUTTON31 = 0x40000000;
        public const uint JOY_BUTTON32 = 0x80000000;
        /// <summary>
        /// The direction masks reuse the bits of buttons 28 to 31, so those buttons in dwButtons
        /// also read as up, right, down and left.
        /// </summary>
        public const uint JOY_BUTTONUP = 0x08000000;
        public const uint JOY_BUTTONRIGHT = 0x10000000;
        public const uint JOY_BUTTONDOWN = 0x20000000;
        public const uint JOY_BUTTONLEFT = 0x40000000;
        /// <summary>
        /// POV values are in hundredths of a degree, so 9000 is 90 degrees. The direction
        /// properties also compare the diagonals 4500, 13500, 22500 and 31500 directly.
        /// </summary>
        public const uint JOY_POVCENTERED = 0xffff;
        public const uint JOY_POVFORWARD = 0;
        public const uint JOY_POVRIGHT = 9000;
        public const uint JOY_POVBACKWARD = 18000;
        public const uint JOY_POVLEFT = 27000;
        /// <summary>
        /// Flags for dwFlags that tell joyGetPosEx which fields to fill. JOY_RETURNALL below asks
        /// for all six axes, the hat and the buttons.
        /// </summary>
        public const uint JOY_RETURNX = 0x00000001;
        public const uint JOY_RETURNY = 0x00000002;
        public const uint JOY_RETURNZ = 0x00000004;
        public const uint JOY_RETURNR = 0x00000008;
        public const uint JOY_RETURNU = 0x00000010; /* axis 5 */
        public const uint JOY_RETURNV = 0x00000020; /* axis 6 */
        public const uint JOY_RETURNPOV = 0x00000040;
        public const uint JOY_RETURNBUTTONS = 0x00000080;
        public const uint JOY_RETURNRAWDATA = 0x00000100;
        public const uint JOY_RETURNPOVCTS = 0x00000200;
        public const uint JOY_RETURNCENTERED = 0x00000400;
        public const uint JOY_USEDEADZONE = 0x00000800;
        public const uint JOY_RETURNALL = (JOY_RETURNX | JOY_RETURNY | JOY_RETURNZ |
                                   JOY_RETURNR | JOY_RETURNU | JOY_RETURNV |
                                   JOY_RETURNPOV | JOY_RETURNBUTTONS);
        /// <summary>
        /// Calibration read flags for dwFlags. They start at 0x00010000, so they do not overlap the
        /// return flags above.
        /// </summary>
        public const uint JOY_CAL_READALWAYS = 0x00010000;
        public const uint JOY_CAL_READXYONLY = 0x00020000;
        public const uint JOY_CAL_READ3 = 0x00040000;
        public const uint JOY_CAL_READ4 = 0x00080000;
        public const uint JOY_CAL_READXONLY = 0x00100000;
        public const uint JOY_CAL_READYONLY = 0x00200000;
        public const uint JOY_CAL_READ5 = 0x00400000;
        public const uint JOY_CAL_READ6 = 0x00800000;
        public const uint JOY_CAL_READZONLY = 0x01000000;
        public const uint JOY_CAL_READRONLY = 0x02000000;
        public const uint JOY_CAL_READUONLY = 0x04000000;
        public const uint JOY_CAL_READVONLY = 0x08000000;
        /// <summary>
        /// Ids for the first two devices. joyGetPosEx takes the same zero-based id that JoyPad
        /// keeps in padNumber.
        /// </summary>
        public const uint JOYSTICKID1 = 0;
        public const uint JOYSTICKID2 = 1;
        /// <summary>
        /// Capability bits as reported in a joystick caps record. They are not part of JOYINFOEX.
        /// </summary>
        public const uint JOYCAPS_HASZ = 0x0001;
        public const uint JOYCAPS_HASR = 0x0002;
        public const uint JOYCAPS_HASU = 0x0004;
        public const uint JOYCAPS_HASV = 0x0008;
        public const uint JOYCAPS_HASPOV = 0x0010;
        public const uint JOYCAPS_POV4DIR = 0x0020;
        public const uint JOYCAPS_POVCTS = 0x0040;
        /// <summary>
        /// The latest reading, filled by JoyPad.Update or reset by JoyPad.Init. Every button, hat
        /// and stick property reads this copy, not the device.
        /// </summary>
        public JOYINFOEX JoyInfoEx;
        /// <summary>
        /// Bitmask of keyboard-driven presses, using the KEYBOARD_BUTTON bits. It is kept apart
        /// from JoyInfoEx, so resetting or re-reading the pad leaves it as it is.
        /// </summary>
        public int keyboardButtons = 0;
        // Input for keyboard only!
        public const int KEYBOARD_BUTTON_UP = 1;
        /// <summary>
        /// Directions take bits 0 to 3 and the numbered buttons take bits 4 to 19, so button n is 1
        /// &lt;&lt; (n + 3). For example, KEYBOARD_BUTTON_7 = 1 &lt;&lt; 10 = 1024.
        /// </summary>
        public const int KEYBOARD_BUTTON_LEFT = 2;
        public const int KEYBOARD_BUTTON_DOWN = 4;
        public const int KEYBOARD_BUTTON_RIGHT = 8;
        public const int KEYBOARD_BUTTON_1 = 16;
        public const int KEYBOARD_BUTTON_2= 32;
        public const int KEYBOARD_BUTTON_3 = 64;
        public const int KEYBOARD_BUTTON_4 = 128;
        public const int KEYBOARD_BUTTON_5 = 256;
        public const int KEYBOARD_BUTTON_6 = 512;
        public const int KEYBOARD_BUTTON_7 = 1 << 10;
        public const int KEYBOARD_BUTTON_8 = 1 << 11;
        public const int KEYBOARD_BUTTON_9 = 1 << 12;
        public const int KEYBOARD_BUTTON_10 = 1 << 13;
        public const int KEYBOARD_BUTTON_11 = 1 << 14;
        public const int KEYBOARD_BUTTON_12 = 1 << 15;
        public const int KEYBOARD_BUTTON_13 = 1 << 16;
        public const int KEYBOARD_BUTTON_14 = 1 << 17;
        public const int KEYBOARD_BUTTON_15 = 1 << 18;
        public const int KEYBOARD_BUTTON_16 = 1 << 19;
        /// <summary>
        /// These aliases give numbered bits face-button names. Buttons 6 and 8 to 11 have no alias,
        /// and the R1, R2, SHARE, OPTION and L3 properties read them by number.
        /// </summary>
        public const int KEYBOARD_BUTTON_Square = KEYBOARD_BUTTON_1;
        public const int KEYBOARD_BUTTON_Cross = KEYBOARD_BUTTON_2;
        public const int KEYBOARD_BUTTON_Circle = KEYBOARD_BUTTON_3;
        public const int KEYBOARD_BUTTON_Triangle = KEYBOARD_BUTTON_4;
        public const int KEYBOARD_BUTTON_L1 = KEYBOARD_BUTTON_5;
        public const int KEYBOARD_BUTTON_L2 = KEYBOARD_BUTTON_7;
        public const int KEYBOARD_BUTTON_Panel = KEYBOARD_BUTTON_13;
        public const int KEYBOARD_BUTTON_PS = KEYBOARD_BUTTON_12;
        public const int KEYBOARD_BUTTON_MUTE = KEYBOARD_BUTTON_14;
        /// <summary>
        /// GetKeyState returns a short whose high bit is set while the key is down, which makes the
        /// value negative. IsKeyboardDown relies on that.
        /// </summary>
        [DllImport("user32.dll")]
        static extern short GetKeyState(int nVirtKey);

        /// <summary>
        /// The base version reads nothing and reports no fresh data. JoyPad overrides it to read
        /// the device.
        /// </summary>
        public virtual bool Update()
        {
            return false;
        }

        /// <summary>
        /// Maps a 1-based index to Button1 through Button16. 0, negative numbers and anything above
        /// 16 fall to the default case and return false.
        /// </summary>
        public bool Button(int i)
        {
            switch (i)
            {
                case 1: return Button1;
                case 2: return Button2;
                case 3: return Button3;
                case 4: return Button4;
                case 5: return Button5;
                case 6: return Button6;
                case 7: return Button7;
                case 8: return Button8;
                case 9: return Button9;
                case 10: return Button10;
                case 11: return Button11;
                case 12: return Button12;
                case 13: return Button13;
                case 14: return Button14;
                case 15: return Button15;
                case 16: return Button16;
                default: return false;
            }
        }

        /// <summary>
        /// Button1 to Button15 read only the device bits. Button16 also reads keyboard bit 16.
        /// </summary>
        public bool Button1
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON1) != 0; }
        }

        public bool Button2
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON2) != 0; }
        }

        public bool Button3
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON3) != 0; }
        }

        public bool Button4
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON4) != 0; }
        }

        public bool Button5
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON5) != 0; }
        }
        public bool Button6
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON6) != 0; }
        }
        public bool Button7
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON7) != 0; }
        }
        public bool Button8
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON8) != 0; }
        }
        public bool Button9
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON9) != 0; }
        }
        public bool Button10
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON10) != 0; }
        }
        public bool Button11
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON11) != 0; }
        }
        public bool Button12
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON12) != 0; }
        }
        public bool Button13
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON13) != 0; }
        }
        public bool Button14
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON14) != 0; }
        }
        public bool Button15
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON15) != 0; }
        }
        public bool Button16
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON16) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_16); }
        }
                
        /// <summary>
        /// Scales the raw axis with (v - 32767) / 32767. 0 gives -1.0, 32767 gives 0.0, and 65535
        /// gives about 1.00003, so the result can slightly exceed 1.
        /// </summary>
        public float LeftStickX
        {
            get { return ((float)JoyInfoEx.dwXpos - 32767.0f)/32767.0f; }
        }
        public float LeftStickY
        {
            get { return ((float)JoyInfoEx.dwYpos - 32767.0f) / 32767.0f; }
        }
        /// <summary>
        /// The right stick takes its horizontal value from the U axis and its vertical value from
        /// the R axis.
        /// </summary>
        public float RightStickX
        {
            get { return ((float)JoyInfoEx.dwUpos - 32767.0f)/32767.0f; }
        }
        public float RightStickY
        {
            get { return ((float)JoyInfoEx.dwRpos - 32767.0f)/32767.0f; }
        }
        /// <summary>
        /// A single Z axis, scaled like the sticks. PadConfigPadState treats values above 0.5 as LT
        /// and values below -0.5 as RT.
        /// </summary>
        public float Trigger
        {
            get { return ((float)JoyInfoEx.dwZpos - 32767.0f)/32767.0f; }
        }


        /// <summary>
        /// Up is on for hat 0, for the diagonals 31500 and 4500, for the button-28 bit, or for
        /// keyboard bit UP. A diagonal such as 4500 also turns on ButtonRIGHT, so two directions
        /// can be on together.
        /// </summary>
        public bool ButtonUP
        {
            get { return JoyInfoEx.dwPOV == 31500 || JoyInfoEx.dwPOV == JOY_POVFORWARD || JoyInfoEx.dwPOV == 4500 || (JoyInfoEx.dwButtons & JOY_BUTTONUP) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_UP); }
        }
        public bool ButtonRIGHT
        {
            get { return JoyInfoEx.dwPOV == 4500 || JoyInfoEx.dwPOV == JOY_POVRIGHT || JoyInfoEx.dwPOV == 13500 || (JoyInfoEx.dwButtons & JOY_BUTTONRIGHT) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_RIGHT); }
        }
        /// <summary>
        /// Down uses 18000 together with 13500 and 22500. A hat value set by Init matches none of
        /// them.
        /// </summary>
        public bool ButtonDOWN
        {
            get { return JoyInfoEx.dwPOV == 13500 || JoyInfoEx.dwPOV == JOY_POVBACKWARD || JoyInfoEx.dwPOV == 22500 || (JoyInfoEx.dwButtons & JOY_BUTTONDOWN) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_DOWN); }
        }
        public bool ButtonLEFT
        {
            get { return JoyInfoEx.dwPOV == 22500 || JoyInfoEx.dwPOV == JOY_POVLEFT || JoyInfoEx.dwPOV == 31500 || (JoyInfoEx.dwButtons & JOY_BUTTONLEFT) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_LEFT); }
        }
        /// <summary>
        /// Each face and shoulder button is on when either device button n or the keyboard bit for
        /// the same role is set.
        /// </summary>
        public bool ButtonSquare
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON1) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_Square); }
        }
        public bool ButtonCross
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON2) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_Cross); }
        }
        public bool ButtonCircle
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON3) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_Circle); }
        }
        public bool ButtonTriangle
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON4) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_Triangle); }
        }
        public bool ButtonL1
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON5) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_L1); }
        }
        public bool ButtonR1
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON6) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_6); }
        }
        public bool ButtonL2
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON7) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_L2); }
        }
        public bool ButtonR2
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON8) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_8); }
        }
        public bool ButtonSHARE
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON9) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_9); }
        }
        public bool ButtonOPTION
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON10) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_10); }
        }
        public bool ButtonL3
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON11) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_11); }
        }
        /// <summary>
        /// R3 reads device button 12 but keyboard bit 16, which is the same bit Button16 reads, so
        /// setting that bit turns on both.
        /// </summary>
        public bool ButtonR3
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON12) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_16); }
        }
        public bool ButtonPS
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON13) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_PS); }
        }
        public bool ButtonPANEL
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON14) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_Panel); }
        }
        public bool ButtonMUTE
        {
            get { return (JoyInfoEx.dwButtons & JOY_BUTTON15) != 0 || KeyboardIsOn(KEYBOARD_BUTTON_MUTE); }
        }

        /// <summary>
        /// Sets or clears every bit in key, so several buttons can change in one call. With
        /// keyboardButtons 0b0011 and key 0b0110, true gives 0b0111 and false gives 0b0001.
        /// </summary>
        public void KeyboardSet(int key, bool value)
        {
            if (value)
            {
                keyboardButtons = keyboardButtons | key;
            }
            else
            {
                keyboardButtons = keyboardButtons & ~key;
            }
        }
        /// <summary>
        /// Clears all keyboard presses. PadSetState calls this before each keyboard scan so that
        /// released keys do not stay on.
        /// </summary>
        public void KeyboardReset()
        {
            keyboardButtons = 0;
        }
        /// <summary>
        /// True when any bit of button is set, so a mask of several bits reads as pressed if even
        /// one of them is set.
        /// </summary>
        public bool KeyboardIsOn(int button)
        {
            return (keyboardButtons & button) != 0;
        }
        /// <summary>
        /// Asks Windows for the current state of a virtual-key code. It does not touch
        /// keyboardButtons, so callers must pass the result on through KeyboardSet.
        /// </summary>
        public bool IsKeyboardDown(int keyCode)
        {
            return GetKeyState(keyCode) < 0;
        }
    }

    /// <summary>
    /// Reads one winmm joystick id into the inherited JoyInfoEx. The id can be changed, so one
    /// instance can poll several devices in turn.
    /// </summary>
    public class JoyPad : CrossPad
    {
        /// <summary>
        /// Results of joyGetPosEx. Any result other than NOERROR makes Update reset the state.
        /// </summary>
        public enum JOYERR : int 
        {
            NOERROR = 0,        //エラー無し
            PARMS = 165,   //パラメータが無効
            NOCANDO = 166, //タスクに必要なリソースなし
            UNPLUGGED = 167  //未接続
        };

        // ワーク領域
        private IntPtr ptr;
        // パッドの番号
        private uint padNumber;

        /// <summary>
        /// Returns the number of joystick ids the driver supports, which can be more than the
        /// devices actually plugged in. Update and GetFirstDevice use it as the upper bound for
        /// ids.
        /// </summary>
        [DllImport("winmm.dll", CharSet = CharSet.Auto, SetLastError = true)]
        protected static extern uint joyGetNumDevs();

        /// <summary>
        /// Fills the buffer at pji for device uJoyID. The buffer must already hold dwSize and
        /// dwFlags, which the constructor writes into it.
        /// </summary>
        [DllImport("winmm.dll", CharSet = CharSet.Auto, SetLastError = true)]
        protected static extern JOYERR joyGetPosEx
            (
                uint uJoyID,        // デバイスID番号
                IntPtr pji          // JOYINFOEX構造体ポインタ
            );

        /// <summary>
        /// padnum is cast to uint without a check. A negative id becomes a very large value, which
        /// fails the device-count test in Update, so Update resets the state and returns false.
        /// </summary>
        public JoyPad( int padnum = 0 )
        {
            JoyInfoEx = new JOYINFOEX();

            // 構造体のサイズを取る
            JoyInfoEx.dwSize = (uint)Marshal.SizeOf(typeof(JOYINFOEX));

            // ポーリングするジョイパッドの状態を指定します
            JoyInfoEx.dwFlags = JOY_RETURNALL;

            // JOYINFOEX構造体はメモリ配置が動的に移動できるので
            // 固定させるためにも、アンマネージ領域にメモリを確保する
            this.ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(JOYINFOEX)));
            // Copies dwSize and dwFlags into the buffer once. Later reads reuse this buffer, and
            // Init changes only the managed copy, never the buffer.
            Marshal.StructureToPtr(JoyInfoEx, ptr, false);

            // パッド情報を更新して
            this.padNumber = (uint)padnum;

            // パッド状態の初期化をする
            Init();

        }

        /// <summary>
        /// Tries ids from 0 up to the driver's count and returns the first pad that reads
        /// successfully, with its reading already loaded. It returns null when no id reads or the
        /// count is 0.
        /// </summary>
        public static JoyPad GetFirstDevice()
        {
            int deviceNumber = GetDeviceNumber();

            for (int i=0; i < deviceNumber; ++i)
            {
                var pad = new JoyPad(i);
                
                if( pad.Update() )
                {
                    System.Console.WriteLine("pad num = " + i);
                    return pad;
                }
            }

            // 有効なボタンを入力することが出来る、パッドが存在しない
            return null;
        }


        /// <summary>
        /// Changes the id and resets the reading in one step, so until the next Update the getters
        /// show neutral values instead of the previous device's values.
        /// </summary>
        public void SetPadNumber( int padnum )
        {
            this.padNumber = (uint)padnum;
            Init();
        }

        public static int GetDeviceNumber()
        {
            return (int)joyGetNumDevs();
        }
        /// <summary>
        /// Releases the unmanaged buffer allocated in the constructor, which no other member frees.
        /// </summary>
        ~JoyPad()
        {
            // ワーク領域を解放する
            Marshal.FreeCoTaskMem(this.ptr);
        }
        /// <summary>
        /// Sets a neutral reading: no buttons, and every axis at 0x7fff = 32767 so all sticks and
        /// the trigger read 0.0. The hat is set to 0xffffff, which matches none of the direction
        /// tests; dwPOV 0 would read as forward.
        /// </summary>
        public void Init()
        {
            // 各ボタンの初期状態を作る
            JoyInfoEx.dwButtons = 0;
            JoyInfoEx.dwPOV = 0xffffff;
            JoyInfoEx.dwRpos = 0x7fff;
            JoyInfoEx.dwUpos = 0x7fff;
            JoyInfoEx.dwXpos = 0x7fff;
            JoyInfoEx.dwYpos = 0x7fff;
            JoyInfoEx.dwVpos = 0x7fff;
            JoyInfoEx.dwZpos = 0x7fff;
        }

        /// <summary>
        /// Reads only when the id is below the driver's count. On success the whole buffer is
        /// copied back into JoyInfoEx; on any failure Init runs so that no stale reading survives.
        /// Returns whether fresh data was read.
        /// </summary>
        public override bool Update()
        {
            // 使用できるジョイパッドの数が足りていれば
            if (padNumber < GetDeviceNumber())
            {
                // 入力状態を取得できたら
                if (joyGetPosEx(this.padNumber, this.ptr) == JOYERR.NOERROR)
                {
                    // 構造体にする
                    JoyInfoEx = (JOYINFOEX)Marshal.PtrToStructure(this.ptr, JoyInfoEx.GetType());

                    return true;
                }
            }

            // 初期化
            Init();
            return false;
        }
    }
}
