/*
 * Holds which pad buttons and trigger directions are held down, as a value compared field by
 * field, so that a new reading can be checked against a saved one.
 */
namespace Norletix.Tools.JoyPad
{
    public class PadConfigPadState
    {
        private const int MAX_BUTTON = 16;
        public bool LT = false;
        public bool RT = false;
        public bool[] buttonState = new bool[MAX_BUTTON];
        public override bool Equals(object obj)
        {
            if ((obj == null) || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            var state = (PadConfigPadState)obj;
            if (LT != state.LT || RT != state.RT)
            {
                return false;
            }
            for( int i=0;i<MAX_BUTTON;++i)
            {
                if (buttonState[i] != state.buttonState[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// True when no flag is set, since a fresh instance has all fields false.
        /// </summary>
        public bool IsInitialState()
        {
            return this.Equals(new PadConfigPadState());
        }

        /// <summary>
        /// Polls pad ids 0 to 3, ORing each reading into the existing fields, and stops at the
        /// first id with a button down. The pad is left set to the last id tried.
        /// </summary>
        public void SetPadState(JoyPad pad)
        {
            for (int i = 0; i < 4; ++i)
            {
                bool innerButtonChecked = false;

                pad.SetPadNumber(i);
                pad.Update();
                for (int j=0;j< MAX_BUTTON; ++j)
                {
                    // Index j takes Button(j), and Button(0) is always false.
                    buttonState[j] |= pad.Button(j);
                    innerButtonChecked |= pad.Button(j);
                }
                RT |= pad.Trigger < -0.5;
                LT |= pad.Trigger > 0.5;

                // パッドのインストールがされているのに、ボタンを押していないのに
                // ボタン状態が不正なときはコンフィグできないので回避する
                if (innerButtonChecked)
                {
                    break;
                }
            }
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
