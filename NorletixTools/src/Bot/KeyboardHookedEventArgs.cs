namespace Norletix.Tools.Bot {
/// <summary>
/// Provides data for the hooked keyboard event.<para/>
/// フックされたキーボードイベントデータを返します。
/// </summary>
public class KeyboardHookedEventArgs : System.ComponentModel.CancelEventArgs
{
	#region -Members-

	private KeyboardMessage message;
	private KeyboardState state;

	#endregion

	#region -Internal Constructors-

	internal KeyboardHookedEventArgs(KeyboardMessage message, ref KeyboardState state)
	{
		this.message = message;
		this.state = state;
	}

	#endregion

	#region -Public Properties-

	/// <summary>
	/// Gets whether the key is pressed down or up.<para/>
	/// キーが押されたか、離されたかの状態を返します。
	/// </summary>
	public KeyboardUpDown UpDown
	{
		get
		{
			// Only KeyDown and SysKeyDown count as Down. Every other message, including any
			// unknown one, reports Up.
			return (this.message == KeyboardMessage.KeyDown
				|| this.message == KeyboardMessage.SysKeyDown)
				? KeyboardUpDown.Down
				: KeyboardUpDown.Up;
		}
	}

	/// <summary>
	/// Gets the virtual key code.<para/>
	/// 仮想キーコードを返します。
	/// </summary>
	public System.Windows.Forms.Keys KeyCode
	{
		get { return this.state.KeyCode; }
	}

	/// <summary>
	/// Gets the scan code of pressed key.<para/>
	/// スキャンコードを返します。
	/// </summary>
	public int ScanCode
	{
		get { return this.state.ScanCode; }
	}

	/// <summary>
	/// Gets whether the key is extended key.<para/>
	/// 拡張キーかどうかを返します。
	/// </summary>
	public bool IsExtendedKey
	{
		// Reads bit 0x01 of the flag struct. The bits are set only through KeyboardStateFlag's
		// properties.
		get { return this.state.Flag.IsExtended; }
	}

	/// <summary>
	/// Gets whether the ALT key is pressed down.<para/>
	/// ALTキーが押されているかどうかを返します。
	/// </summary>
	public bool AltDown
	{
		// Reads bit 0x20 of the same flag. Nothing here reads the IsInjected or IsUp bits.
		get { return this.state.Flag.AltDown; }
	}

	#endregion
}
}
