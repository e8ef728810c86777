// Stand-in for the native web engine: the C# declarations of its types, which the wrapper compiles
// against, and of the page side in engine.c, which plays what loaded pages and the user make a view do.
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Awesomium
{
	public struct WebCoreConfig { }
	public struct WebCore { }
	public struct WebView { }

	public unsafe struct RenderBuffer
	{
		public byte* buffer;
		public int width;
		public int height;
		public int rowSpan;
	}

	/// <summary>
	/// In the stand-in a JS value is its text.
	/// </summary>
	public struct JSValue
	{
		public std.NativeString text;
	}

	/// <summary>
	/// Its numbers are QuaneBex.CursorType's.
	/// </summary>
	public enum CursorType { }

	public enum LogLevel { None, Normal, Verbose }
}

namespace std
{
	/// <summary>
	/// UTF-8 text, not terminated.
	/// </summary>
	public unsafe struct NativeString
	{
		public byte* data;
		public int length;
	}

	public struct NativeUrl
	{
		public NativeString spec;
	}

	public unsafe struct NativeJSArgs
	{
		public Awesomium.JSValue* items;
		public uint count;
	}
}

namespace Engine
{
	/// <summary>
	/// The listener callbacks, numbered in the listener's order.
	/// </summary>
	public enum Event { BeginNavigation, BeginLoading, FinishLoading, Callback, ReceiveTitle, ChangeTooltip, ChangeCursor, ChangeKeyboardFocus, ChangeTargetURL, OpenExternalLink, WebViewCrashed, PluginCrashed, RequestMove, GetPageContents, DOMReady }

	public static unsafe class Page
	{
		/// <summary>
		/// Makes the view raise a callback, delivered on the next Update of its core. The texts come in
		/// the callback's order (a JS callback's arguments follow its two names); a and b carry the
		/// status code, the cursor number, the focus (1 or 0), or x and y.
		/// </summary>
		public static void Raise(Awesomium.WebView* view, Event kind, int a, int b, params string[] texts)
		{
			// The texts go as UTF-8, each closed by a NUL.
			Raise(view, kind, Encoding.UTF8.GetBytes(string.Concat(texts.Select(text => text + "\0"))), texts.Length, a, b);
		}

		[DllImport("engine")]
		private static extern void Raise(Awesomium.WebView* view, Event kind, byte[] texts, int count, int a, int b);

		/// <summary>
		/// Paints a rectangle of the view's canvas in one 4-byte colour, clipped to the canvas.
		/// </summary>
		[DllImport("engine")]
		public static extern void Paint(Awesomium.WebView* view, int x, int y, int width, int height, uint color);
	}
}
