/*
 * Declares the user32 keyboard functions that the key-conversion extensions call: GetKeyboardState
 * fills a 256-byte state buffer, MapVirtualKey turns a virtual key into a scan code, and ToUnicode
 * translates both into characters.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Calsanor.ChromiumBrowser
{
	public class NativeMethods
	{
		public enum MapType : uint
		{
			MAPVK_VK_TO_CHAR = 2,
			/// <summary>
			/// The only mode used here, by GetChar, to obtain the scan code that ToUnicode needs.
			/// </summary>
			MAPVK_VK_TO_VSC = 0,
			MAPVK_VK_TO_VSC_EX = 4,
			MAPVK_VSC_TO_VK = 1,
			MAPVK_VSC_TO_VK_EX = 3
		};

		[DllImport("user32.dll")]
		public static extern int ToUnicode(
		    uint wVirtKey,
			uint wScanCode,
			byte[] lpKeyState,
			[MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder pwszBuff,
			int cchBuff,
			uint wFlags);

		[DllImport("user32.dll")]
		public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

		[DllImport("user32.dll")]
		public static extern bool GetKeyboardState(byte[] lpKeyState);
	}
}
