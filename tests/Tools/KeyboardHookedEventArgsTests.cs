/*
 * Checks that KeyboardHookedEventArgs takes up or down from the message kind alone, and the key
 * code, scan code, extended and Alt bits from the KeyboardState it is given.
 */
using System.Windows.Forms;
using Norletix.Tools.Bot;
using Xunit;

namespace Tests.Tools
{
    public class KeyboardHookedEventArgsTests
    {
        [Fact]
        public void OnlyKeyDownMessagesAreDownAndTheFlagGivesExtendedAndAlt()
        {
            var state = new KeyboardState { KeyCode = Keys.A, ScanCode = 30 };
            state.Flag.IsExtended = true;
            state.Flag.IsInjected = true;
            // SysKeyDown still counts as down, and Alt stays false because AltDown follows the
            // flag, not the message.
            var args = new KeyboardHookedEventArgs(KeyboardMessage.SysKeyDown, ref state);
            Assert.Equal(KeyboardUpDown.Down, args.UpDown);
            Assert.Equal(Keys.A, args.KeyCode);
            Assert.Equal(30, args.ScanCode);
            Assert.True(args.IsExtendedKey);
            Assert.False(args.AltDown);

            Assert.Equal(KeyboardUpDown.Down, new KeyboardHookedEventArgs(KeyboardMessage.KeyDown, ref state).UpDown);
            Assert.Equal(KeyboardUpDown.Up, new KeyboardHookedEventArgs(KeyboardMessage.KeyUp, ref state).UpDown);
            Assert.Equal(KeyboardUpDown.Up, new KeyboardHookedEventArgs(KeyboardMessage.SysKeyUp, ref state).UpDown);

            // Swapping the two flags shows that each property tracks its own bit, even on a KeyUp
            // message.
            state.Flag.IsExtended = false;
            state.Flag.AltDown = true;
            args = new KeyboardHookedEventArgs(KeyboardMessage.KeyUp, ref state);
            Assert.False(args.IsExtendedKey);
            Assert.True(args.AltDown);
        }
    }
}
