/*
 * Bridges native engine callbacks to managed events and wraps native views and render buffers.
 * WebViewListener fills an unmanaged table with function pointers to its own private On* handlers.
 * WebView.SetListener hands that table to the native view, so native calls land in those handlers.
 * Each handler converts native strings and URLs to managed strings, then raises the matching
 * public event. WebView.Render keeps one RenderBuffer wrapper and swaps the native buffer inside
 * it on every render. CopyArea then copies a clipped rectangle of pixels out of that buffer into
 * caller memory.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaneBex
{
	public partial class WebViewListener : IDisposable
	{
		private unsafe DelegatingWebViewListener* webViewListener;
		/// <summary>
		/// These fields keep each marshalled delegate reachable, because a function pointer
		/// obtained from a delegate does not by itself stop the garbage collector from collecting
		/// that delegate.
		/// </summary>
		private BeginNavigationInternal beginNavigationInternal;
		private BeginLoadingInternal beginLoadingInternal;
		private FinishLoadingInternal finishLoadingInternal;
		private CallbackInternal callbackInternal;
		private ReceiveTitleInternal receiveTitleInternal;
		private ChangeTooltipInternal changeTooltipInternal;
		private ChangeCursorInternal changeCursorInternal;
		private ChangeKeyboardFocusInternal changeKeyboardFocusInternal;
		private ChangeTargetURLInternal changeTargetURLInternal;
		private OpenExternalLinkInternal openExternalLinkInternal;
		private WebViewCrashedInternal webViewCrashedInternal;
		private PluginCrashedInternal pluginCrashedInternal;
		private RequestMoveInternal requestMoveInternal;
		private GetPageContentsInternal getPageContentsInternal;
		private DOMReadyInternal domReadyInternal;

		public unsafe WebViewListener()
		{
			// The array order is the slot order of the native table: element i is written to
			// pointer slot i below, so reordering these entries rewires which native callback
			// reaches which handler.
			Delegate[] internals =
			{
				beginNavigationInternal = OnBeginNavigation,
				beginLoadingInternal = OnBeginLoading,
				finishLoadingInternal = OnFinishLoading,
				callbackInternal = OnCallback,
				receiveTitleInternal = OnReceiveTitle,
				changeTooltipInternal = OnChangeTooltip,
				changeCursorInternal = OnChangeCursor,
				changeKeyboardFocusInternal = OnChangeKeyboardFocus,
				changeTargetURLInternal = OnChangeTargetURL,
				openExternalLinkInternal = OnOpenExternalLink,
				webViewCrashedInternal = OnWebViewCrashed,
				pluginCrashedInternal = OnPluginCrashed,
				requestMoveInternal = OnRequestMove,
				getPageContentsInternal = OnGetPageContents,
				domReadyInternal = OnDOMReady
			};

			// The struct is treated as consecutive pointer-sized slots. Slot i receives the
			// unmanaged entry point for internals[i], and the memory stays unmanaged until
			// DeleteWebViewListener frees it.
			webViewListener = (DelegatingWebViewListener*)Marshal.AllocHGlobal(sizeof(DelegatingWebViewListener));
			IntPtr* pointers = (IntPtr*)webViewListener;
			for (int i = 0; i < internals.Length; i++)
				pointers[i] = Marshal.GetFunctionPointerForDelegate(internals[i]);
		}

		private unsafe void DeleteWebViewListener()
		{
			// Freeing and then nulling the pointer lets Dispose run twice without a double free.
			// Native code must not call back through the table after this.
			if (webViewListener != null)
				Marshal.FreeHGlobal((IntPtr)webViewListener);

			webViewListener = null;
		}

		private unsafe void OnBeginNavigation (std.NativeUrl* url, std.NativeString* frameName)
		{
			raise_BeginNavigation(NativeMethods.UrlToString(url), NativeMethods.ToManagedString(frameName));
		}

		private unsafe void OnBeginLoading(std.NativeUrl* url, std.NativeString* frameName, int statusCode, std.NativeString* mimeType)
		{
			raise_BeginLoading(NativeMethods.UrlToString(url), NativeMethods.ToManagedString(frameName), statusCode, NativeMethods.ToManagedString(mimeType));
		}

		private void OnFinishLoading()
		{
			raise_FinishLoading();
		}

		private unsafe void OnCallback(std.NativeString* objectName, std.NativeString* callbackName, std.NativeJSArgs* args)
		{
			// The array is sized from the native argument count, and each native argument is
			// wrapped as a JSValue in the same order. With zero arguments, handlers get an empty
			// array, not null.
			JSValue[] values = new JSValue[(int)NativeMethods.GetArgCount(args)];

			for (uint i = 0; i < NativeMethods.GetArgCount(args); i++)
			{
				values[i] = new JSValue(NativeMethods.GetArg(args, i));
			}

			raise_Callback(NativeMethods.ToManagedString(objectName), NativeMethods.ToManagedString(callbackName), values);
		}

		private unsafe void OnReceiveTitle(std.NativeString* title, std.NativeString* frameName)
		{
			raise_ReceiveTitle(NativeMethods.ToManagedString(title), NativeMethods.ToManagedString(frameName));
		}

		private unsafe void OnChangeTooltip(std.NativeString* tooltip)
		{
			raise_ChangeTooltip(NativeMethods.ToManagedString(tooltip));
		}

		private void OnChangeCursor(Awesomium.CursorType cursor)
		{
			// The cast maps by numeric value, so the managed CursorType must keep the same member
			// values as the native one.
			raise_ChangeCursor((CursorType)cursor);
		}

		private unsafe void OnChangeKeyboardFocus(bool isFocused)
		{
			raise_ChangeKeyboardFocus(isFocused);
		}

		private unsafe void OnChangeTargetURL(std.NativeUrl* url)
		{
			raise_ChangeTargetURL(NativeMethods.UrlToString(url));
		}

		private unsafe void OnOpenExternalLink(std.NativeUrl* url, std.NativeString* source)
		{
			raise_OpenExternalLink(NativeMethods.UrlToString(url), NativeMethods.ToManagedString(source));
		}

		private unsafe void OnWebViewCrashed()
		{
			raise_WebViewCrashed();
		}

		private unsafe void OnPluginCrashed(std.NativeString* pluginName)
		{
			raise_PluginCrashed(NativeMethods.ToManagedString(pluginName));
		}

		private unsafe void OnRequestMove(int x, int y)
		{
			raise_RequestMove(x, y);
		}

		private unsafe void OnGetPageContents(std.NativeUrl* url, std.NativeString* contents)
		{
			raise_GetPageContents(NativeMethods.UrlToString(url), NativeMethods.ToManagedString(contents));
		}

		private unsafe void OnDOMReady()
		{
			raise_DOMReady();
		}

		public event BeginNavigationDelegate BeginNavigation;
		protected void raise_BeginNavigation(string url, string frameName)
		{
			// Copying the event to a local first means a handler removed on another thread after
			// the null check cannot cause a null call. Every raise_ method below follows this
			// pattern.
			BeginNavigationDelegate handler = BeginNavigation;
			if (handler != null)
				handler(url, frameName);
		}

		public event BeginLoadingDelegate BeginLoading;
		protected void raise_BeginLoading(string url, string frameName, int statusCode, string mimeType)
		{
			BeginLoadingDelegate handler = BeginLoading;
			if (handler != null)
				handler(url, frameName, statusCode, mimeType);
		}

		public event FinishLoadingDelegate FinishLoading;
		protected void raise_FinishLoading()
		{
			FinishLoadingDelegate handler = FinishLoading;
			if (handler != null)
				handler();
		}

		public event CallbackDelegate Callback;
		protected void raise_Callback(string objectName, string callbackName, JSValue[] args)
		{
			CallbackDelegate handler = Callback;
			if (handler != null)
				handler(objectName, callbackName, args);
		}

		public event ReceiveTitleDelegate ReceiveTitle;
		protected void raise_ReceiveTitle(string title, string frameName)
		{
			ReceiveTitleDelegate handler = ReceiveTitle;
			if (handler != null)
				handler(title, frameName);
		}

		public event ChangeTooltipDelegate ChangeTooltip;
		protected void raise_ChangeTooltip(string tooltip)
		{
			ChangeTooltipDelegate handler = ChangeTooltip;
			if (handler != null)
				handler(tooltip);
		}

		public event ChangeCursorDelegate ChangeCursor;
		protected void raise_ChangeCursor(CursorType cursor)
		{
			ChangeCursorDelegate handler = ChangeCursor;
			if (handler != null)
				handler(cursor);
		}

		public event ChangeKeyboardFocusDelegate ChangeKeyboardFocus;
		protected void raise_ChangeKeyboardFocus(bool isFocused)
		{
			ChangeKeyboardFocusDelegate handler = ChangeKeyboardFocus;
			if (handler != null)
				handler(isFocused);
		}

		public event ChangeTargetURLDelegate ChangeTargetURL;
		protected void raise_ChangeTargetURL(string url)
		{
			ChangeTargetURLDelegate handler = ChangeTargetURL;
			if (handler != null)
				handler(url);
		}

		public event OpenExternalLinkDelegate OpenExternalLink;
		protected void raise_OpenExternalLink(string url, string source)
		{
			OpenExternalLinkDelegate handler = OpenExternalLink;
			if (handler != null)
				handler(url, source);
		}

		public event WebViewCrashedDelegate WebViewCrashed;
		protected void raise_WebViewCrashed()
		{
			WebViewCrashedDelegate handler = WebViewCrashed;
			if (handler != null)
				handler();
		}

		public event PluginCrashedDelegate PluginCrashed;
		protected void raise_PluginCrashed(string pluginName)
		{
			PluginCrashedDelegate handler = PluginCrashed;
			if (handler != null)
				handler(pluginName);
		}

		public event RequestMoveDelegate RequestMove;
		protected void raise_RequestMove(int x, int y)
		{
			RequestMoveDelegate handler = RequestMove;
			if (handler != null)
				handler(x, y);
		}

		public event GetPageContentsDelegate GetPageContents;
		protected void raise_GetPageContents(string url, string contents)
		{
			GetPageContentsDelegate handler = GetPageContents;
			if (handler != null)
				handler(url, contents);
		}

		public event DOMReadyDelegate DOMReady;
		protected void raise_DOMReady()
		{
			DOMReadyDelegate handler = DOMReady;
			if (handler != null)
				handler();
		}

		/// <summary>
		/// WebView.SetListener passes this pointer to the native view. The listener must therefore
		/// outlive any view it is attached to.
		/// </summary>
		internal unsafe DelegatingWebViewListener* ToNative()
		{
			return webViewListener;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				DeleteWebViewListener();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public delegate void BeginNavigationDelegate(string url, string frameName);
		public delegate void BeginLoadingDelegate(string url, string frameName, int statusCode, string mimeType);
		public delegate void FinishLoadingDelegate();
		public delegate void CallbackDelegate(string objectName, string callbackName, JSValue[] args);
		public delegate void ReceiveTitleDelegate(string title, string frameName);
		public delegate void ChangeTooltipDelegate(string tooltip);
		public delegate void ChangeCursorDelegate(CursorType cursor);
		public delegate void ChangeKeyboardFocusDelegate(bool isFocused);
		public delegate void ChangeTargetURLDelegate(string url);
		public delegate void OpenExternalLinkDelegate(string url, string source);
		public delegate void WebViewCrashedDelegate();
		public delegate void PluginCrashedDelegate(string pluginName);
		public delegate void RequestMoveDelegate(int x, int y);
		public delegate void GetPageContentsDelegate(string url, string contents);
		public delegate void DOMReadyDelegate();

		/// <summary>
		/// These private signatures mirror the native callback table. Marshalling uses them, so
		/// parameter types and order must match the native side exactly.
		/// </summary>
		private unsafe delegate void BeginNavigationInternal(std.NativeUrl* url, std.NativeString* frameName);
		private unsafe delegate void BeginLoadingInternal(std.NativeUrl* url, std.NativeString* frameName, int statusCode, std.NativeString* mimeType);
		private delegate void FinishLoadingInternal();
		private unsafe delegate void CallbackInternal(std.NativeString* objectName, std.NativeString* callbackName, std.NativeJSArgs* args);
		private unsafe delegate void ReceiveTitleInternal(std.NativeString* title, std.NativeString* frameName);
		private unsafe delegate void ChangeTooltipInternal(std.NativeString* tooltip);
		private delegate void ChangeCursorInternal(Awesomium.CursorType cursor);
		private delegate void ChangeKeyboardFocusInternal(bool isFocused);
		private unsafe delegate void ChangeTargetURLInternal(std.NativeUrl* url);
		private unsafe delegate void OpenExternalLinkInternal(std.NativeUrl* url, std.NativeString* source);
		private delegate void WebViewCrashedInternal();
		private unsafe delegate void PluginCrashedInternal(std.NativeString* pluginName);
		private delegate void RequestMoveInternal(int x, int y);
		private unsafe delegate void GetPageContentsInternal(std.NativeUrl* url, std.NativeString* contents);
		private delegate void DOMReadyInternal();
	}
}

namespace QuaneBex
{
	/// <summary>
	/// CopyArea reads Rect in pixels: X and Y give the top-left corner, and Width and Height are
	/// clipped to the buffer's edges.
	/// </summary>
	public class Rect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
	}
}

namespace QuaneBex
{
	public class KeyLParam : IDisposable
	{
		private unsafe _KeyLParam* keyLParam;

		private unsafe void DeleteKeyLParam()
		{
			NativeMethods.delete(keyLParam);
			keyLParam = null;
		}

		internal unsafe Int32 ToNative()
		{
			// Reads the first 32 bits of the native struct and returns them as one Int32.
			return *(int*)keyLParam;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				DeleteKeyLParam();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

namespace QuaneBex
{
	public class RenderBuffer : IDisposable
	{
		private unsafe Awesomium.RenderBuffer* renderBuffer;

		private unsafe void DeleteRenderBuffer()
		{
			if (renderBuffer != null)
				NativeMethods.DestroyRenderBuffer(renderBuffer, 1u);

			renderBuffer = null;
		}

		public unsafe RenderBuffer(Awesomium.RenderBuffer* renderBuffer)
		{
			this.renderBuffer = renderBuffer;
		}

		/// <summary>
		/// When the pointer is new, the previous native buffer is destroyed before the new one is
		/// taken. Passing the pointer already held changes nothing. Returning this lets callers
		/// keep using the same wrapper object.
		/// </summary>
		public unsafe RenderBuffer ReplaceBuffer(Awesomium.RenderBuffer* renderBuffer)
		{
			if (renderBuffer != this.renderBuffer)
			{
				if (this.renderBuffer != null)
					NativeMethods.DestroyRenderBuffer(this.renderBuffer, 1u);

				this.renderBuffer = renderBuffer;
			}

			return this;
		}

		public unsafe void CopyArea(Byte* pinned, Int32 rowSpan, Rect rect)
		{
			// Bytes per pixel comes from stride over width. For example, width 800 and rowSpan
			// 3200 give 4, and rect (10,2) then gives offset 2*3200+10*4 = 6440. That same offset
			// is applied to both source and destination.
			int bytesPerPixel = renderBuffer->rowSpan / renderBuffer->width;
			int offset = rect.Y * renderBuffer->rowSpan + rect.X * bytesPerPixel;
			byte* source = renderBuffer->buffer + offset;
			byte* destination = pinned + offset;
			// Rows and row width are clipped to the buffer. With height 600, Y 590 and Height 20,
			// rows is 10. With width 800, X 790 and Width 20 at 4 bytes per pixel, rowBytes is 40.
			int rows = Math.Min(rect.Height, renderBuffer->height - rect.Y);
			int rowBytes = Math.Min(rect.Width, renderBuffer->width - rect.X) * bytesPerPixel;

			// When one clipped row fills a whole rowSpan, the rows are contiguous and a single
			// memcpy of rowBytes*rows is enough. Otherwise each pass copies one row and steps both
			// pointers by rowSpan.
			if (rowBytes == rowSpan)
			{
				NativeMethods.memcpy(destination, source, (uint)(rowBytes * rows));
			}
			else
			{
				while (rows-- > 0)
				{
					NativeMethods.memcpy(destination, source, (uint)rowBytes);
					source += rowSpan;
					destination += rowSpan;
				}
			}
		}

		public unsafe int Width()
		{
			return renderBuffer->width;
		}

		public unsafe int Height()
		{
			return renderBuffer->height;
		}

		public unsafe int RowSpan()
		{
			return renderBuffer->rowSpan;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				DeleteRenderBuffer();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

namespace QuaneBex
{
	public partial class WebView : IDisposable
	{
		private unsafe Awesomium.WebView* webView;
		/// <summary>
		/// Storing the listener keeps it and its delegates reachable for as long as this view holds
		/// the native table.
		/// </summary>
		private WebViewListener listener;
		private RenderBuffer lastRenderBuffer;

		public unsafe WebView(Awesomium.WebView* webView)
		{
			this.webView = webView;
		}

		private unsafe void DeleteWebView()
		{
			if (webView != null)
				NativeMethods.DestroyWebView(webView, 1u);

			webView = null;
			// The last render buffer is owned by the view, so disposing the view also destroys
			// that native buffer.
			lastRenderBuffer?.Dispose();
		}

		public unsafe void SetListener(WebViewListener listener)
		{
			this.listener = listener;
			NativeMethods.SetListener(webView, listener.ToNative());
		}

		/// <summary>
		/// Renders the view's current image into the last RenderBuffer, which it returns.
		/// </summary>
		public unsafe RenderBuffer Render()
		{
			Awesomium.RenderBuffer* renderBuffer = NativeMethods.Render(webView);
			// Only the first render makes a wrapper. Later renders swap the new native pointer
			// into that same object, so a RenderBuffer obtained earlier always shows the newest
			// buffer, and its old native buffer has already been destroyed.
			lastRenderBuffer = lastRenderBuffer == null ? new RenderBuffer(renderBuffer) : lastRenderBuffer.ReplaceBuffer(renderBuffer);
			return lastRenderBuffer;
		}

		internal unsafe Awesomium.WebView* ToNative()
		{
			return webView;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				DeleteWebView();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
