using System.Windows.Input;

namespace Calsanor.ChromiumBrowser
{
	/// <summary>
	/// Extensions for System.Windows.Input namespace.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Returns the character the key types under the current layout and modifier state, or '\0'
		/// when the key produces none.
		/// </summary>
		static char GetChar(int vk)
		{
			char ch = '\0';
			// GetKeyboardState fills exactly 256 bytes, one per virtual key, so the buffer must be
			// that size.
			byte[] bytes = new byte[256];
			NativeMethods.GetKeyboardState(bytes);
			uint scanCode = NativeMethods.MapVirtualKey((uint)vk, NativeMethods.MapType.MAPVK_VK_TO_VSC);
			// ToUnicode:
			// -1 = unknown char
			// 0 = no translation
			// 1 = 1 char copied to buffer
			// 2 = 2 chars copied to buffer
			System.Text.StringBuilder sb = new System.Text.StringBuilder(2);

			// Flags 0 is passed, and a dead key returns -1, leaving ch as '\0'.
			switch (NativeMethods.ToUnicode((uint)vk, scanCode, bytes, sb, sb.Capacity, 0))
			{
				case -1:
				case 0:
					break;
				case 1:
					ch = sb[0];
					break;
				// When two characters come back, only the first is kept.
				default:
					ch = sb[0];
					break;
			}

			return ch;
		}

		/// <summary>
		/// Converts a KeyboardDevice to a set of control key flags. This is an
		/// internal function that is used by ToKeyInfo() to convert a
		/// KeyEventArgs.
		/// </summary>
		/// <returns>ControlKeyStates</returns>
		static ControlKeyStates GetControlKeyStates(this KeyboardDevice kb)
		{
			ControlKeyStates keys = 0;
 
			if (kb.IsKeyDown(Key.LeftCtrl))
				keys |= ControlKeyStates.LeftCtrlPressed;
 
			if (kb.IsKeyDown(Key.LeftAlt))
				keys |= ControlKeyStates.LeftAltPressed;
 
			if (kb.IsKeyDown(Key.RightAlt))
				keys |= ControlKeyStates.RightAltPressed;
 
			if (kb.IsKeyDown(Key.RightCtrl))
				keys |= ControlKeyStates.RightCtrlPressed;
 
			if (kb.IsKeyToggled(Key.Scroll))
				keys |= ControlKeyStates.ScrollLockOn;
 
			if (kb.IsKeyToggled(Key.Capital))
				keys |= ControlKeyStates.CapsLockOn;
 
			if (kb.IsKeyToggled(Key.NumLock))
				keys |= ControlKeyStates.NumLockOn;
 
			// Shift is reported as one flag for either side, unlike Ctrl and Alt.
			if (kb.IsKeyDown(Key.LeftShift) || kb.IsKeyDown(Key.RightShift))
				keys |= ControlKeyStates.ShiftPressed;

			return keys;
		}
 
		/// <summary>
		/// Converts a KeyEventArgs into a KeyInfo that can be sent to
		/// WebView.InjectKeyboardEvent.
		/// </summary>
		/// <returns>Calsanor.ChromiumBrowser.KeyInfo</returns>
		public static KeyInfo ToKeyInfo(this KeyEventArgs e)
		{
			// The virtual key drives both the character lookup and the key code in the record.
			// With Alt held or for F10, Key is Key.System and the real key is SystemKey.
			int virtualKey = KeyInterop.VirtualKeyFromKey(e.Key == Key.System ? e.SystemKey : e.Key);

			return new KeyInfo(virtualKey,
			                   GetChar(virtualKey),
			                   GetControlKeyStates(e.KeyboardDevice),
			                   e.IsDown);
		}
	}
}
