namespace Norletix.Tools.Bot {
using System.Windows.Forms;

/// <summary>
/// The keyboard state flag indicates information about
/// the keyboard input event.<para/>
/// フックされたキーボードの状態フラグを格納するための構造体
/// </summary>
internal struct KeyboardStateFlag
{
	#region -Internal Fields-

	/// <summary>
	/// All states share one int. Bits without a property are kept as they are but cannot be read
	/// here.
	/// </summary>
	private int flag;

	#endregion

	#region -Internal Methods-

	private bool IsFlagging(int value)
	{
		// True if any bit in value is set. With the single-bit masks used here, that means exactly
		// that bit.
		return (flag & value) != 0;
	}

	private void Flag(bool value, int digit)
	{
		// Sets or clears only the given bits and leaves the others unchanged. Example: flag 0x21
		// with Flag(false, 0x20) becomes 0x01.
		this.flag = value ? this.flag | digit : this.flag & ~digit;
	}

	#endregion

	#region -Public Properties-

	/// <summary>
	/// Gets or sets whether the key is extended key.<para/>
	/// 拡張キーか、どうかの値を取得、または設定します。
	/// </summary>
	public bool IsExtended
	{
		get { return IsFlagging(0x00000001); }
		set { Flag(value, 0x00000001); }
	}

	/// <summary>
	/// Gets or sets wheter the input event is injected.<para/>
	/// インジェクトされたかどうかの値を取得、または設定します。
	/// </summary>
	public bool IsInjected
	{
		get { return IsFlagging(0x00000010); }
		set { Flag(value, 0x00000010); }
	}

	/// <summary>
	/// Gets or sets wheter the ALT key is pressd down.<para/>
	/// ALTキーが押されたかどうかの値を取得、または設定します。
	/// </summary>
	public bool AltDown
	{
		get { return IsFlagging(0x00000020); }
		set { Flag(value, 0x00000020); }
	}

	/// <summary>
	/// Gets or sets whether the key is released.<para/>
	/// キーが離されているかどうかの値を取得、または設定します。
	/// </summary>
	public bool IsUp
	{
		get { return IsFlagging(0x00000080); }
		set { Flag(value, 0x00000080); }
	}

	#endregion
}
}
