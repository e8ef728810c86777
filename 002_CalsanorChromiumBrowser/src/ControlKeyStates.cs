using System;

namespace Calsanor.ChromiumBrowser
{
	/// <summary>
	/// The control keys held or toggled, valued as the Windows console control-key-state flags.
	/// </summary>
	[Flags]
	public enum ControlKeyStates
	{
		RightAltPressed = 0x1,
		LeftAltPressed = 0x2,
		RightCtrlPressed = 0x4,
		LeftCtrlPressed = 0x8,
		ShiftPressed = 0x10,
		NumLockOn = 0x20,
		ScrollLockOn = 0x40,
		CapsLockOn = 0x80
	}
}
