using System;

namespace QuaneBex
{
	/// <summary>
	/// The wrapper's native listener: one function pointer per Internal delegate of WebViewListener,
	/// in their order.
	/// </summary>
	internal struct DelegatingWebViewListener
	{
		public IntPtr beginNavigation;
		public IntPtr beginLoading;
		public IntPtr finishLoading;
		public IntPtr callback;
		public IntPtr receiveTitle;
		public IntPtr changeTooltip;
		public IntPtr changeCursor;
		public IntPtr changeKeyboardFocus;
		public IntPtr changeTargetURL;
		public IntPtr openExternalLink;
		public IntPtr webViewCrashed;
		public IntPtr pluginCrashed;
		public IntPtr requestMove;
		public IntPtr getPageContents;
		public IntPtr domReady;
	}

	/// <summary>
	/// Its first four bytes are a keyboard message's lParam.
	/// </summary>
	internal struct _KeyLParam
	{
		public Int32 lParam;
	}
}
