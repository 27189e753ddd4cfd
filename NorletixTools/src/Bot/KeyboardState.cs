namespace Norletix.Tools.Bot {
using System.Runtime.InteropServices;

/// <summary>
/// Messages of the low-level keyboard hook.<para/>
/// 低レベルキーボードフックのメッセージ
/// </summary>
internal enum KeyboardMessage
{
	KeyDown = 0x100,
	KeyUp = 0x101,
	SysKeyDown = 0x104,
	SysKeyUp = 0x105,
}

/// <summary>
/// Whether the key is pressed down or released.<para/>
/// キーが押されたか、離されたか
/// </summary>
public enum KeyboardUpDown
{
	Up,
	Down,
}

/// <summary>
/// The state handed over by the low-level keyboard hook.<para/>
/// フックから渡されるキーボードの状態
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct KeyboardState
{
	public System.Windows.Forms.Keys KeyCode;
	public int ScanCode;
	public KeyboardStateFlag Flag;
}
}
