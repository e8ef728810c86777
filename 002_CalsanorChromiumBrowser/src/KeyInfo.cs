/*
 * Holds one key event immutably: the constructor sets all four get-only properties once.
 */
namespace Calsanor.ChromiumBrowser
{
	/// <summary>
	/// A key event as ToKeyInfo reports it.
	/// </summary>
	public struct KeyInfo
	{
		public KeyInfo(int virtualKeyCode, char character, ControlKeyStates controlKeyState, bool keyDown)
		{
			VirtualKeyCode = virtualKeyCode;
			Character = character;
			ControlKeyState = controlKeyState;
			KeyDown = keyDown;
		}

		public int VirtualKeyCode { get; }

		public char Character { get; }

		/// <summary>
		/// Several flags can be set at once; LeftCtrlPressed | ShiftPressed is 0x18.
		/// </summary>
		public ControlKeyStates ControlKeyState { get; }

		public bool KeyDown { get; }
	}
}
