/*
 * Declares the native functions of the engine library and the C runtime, and turns the engine's
 * native text, URLs and JS argument lists into managed values. A config is made first, a core from
 * the config, views from the core, and a render buffer from a view; each kind has its own Destroy
 * function that takes the object and the free flag. The conversions read engine memory in place,
 * so they must run while that memory lives.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuaneBex
{
	/// <summary>
	/// The C functions of the engine library and the C runtime, and the conversions of the engine's
	/// native values. The Destroy calls' free flag 1u frees the object itself.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// DllImport resolves this bare name with the platform's usual prefix and suffix, such as
		/// engine.dll or libengine.so.
		/// </summary>
		private const string Engine = "engine";

		[DllImport(Engine)]
		public static extern unsafe Awesomium.WebCoreConfig* CreateWebCoreConfig();

		[DllImport(Engine)]
		public static extern unsafe void DestroyWebCoreConfig(Awesomium.WebCoreConfig* webCoreConfig, UInt32 free);

		[DllImport(Engine)]
		public static extern unsafe void SetEnablePlugins(Awesomium.WebCoreConfig* webCoreConfig, bool enablePlugins);

		[DllImport(Engine)]
		public static extern unsafe void SetLogLevel(Awesomium.WebCoreConfig* webCoreConfig, Awesomium.LogLevel logLevel);

		[DllImport(Engine)]
		public static extern unsafe void SetSaveCacheAndCookies(Awesomium.WebCoreConfig* webCoreConfig, bool saveCacheAndCookies);

		[DllImport(Engine)]
		public static extern unsafe void SetMaxCacheSize(Awesomium.WebCoreConfig* webCoreConfig, Int32 maxCacheSize);

		[DllImport(Engine)]
		public static extern unsafe void SetDisableSameOriginPolicy(Awesomium.WebCoreConfig* webCoreConfig, bool disableSameOriginPolicy);

		[DllImport(Engine)]
		public static extern unsafe Awesomium.WebCore* CreateWebCore(Awesomium.WebCoreConfig* webCoreConfig);

		[DllImport(Engine)]
		public static extern unsafe void DestroyWebCore(Awesomium.WebCore* webCore, UInt32 free);

		[DllImport(Engine)]
		public static extern unsafe Awesomium.WebView* CreateWebView(Awesomium.WebCore* webCore, Int32 width, Int32 height);

		[DllImport(Engine)]
		public static extern unsafe void DestroyWebView(Awesomium.WebView* webView, UInt32 free);

		[DllImport(Engine)]
		public static extern unsafe void SetListener(Awesomium.WebView* webView, DelegatingWebViewListener* listener);

		[DllImport(Engine)]
		public static extern unsafe Awesomium.RenderBuffer* Render(Awesomium.WebView* webView);

		[DllImport(Engine)]
		public static extern unsafe void Update(Awesomium.WebCore* webCore);

		[DllImport(Engine)]
		public static extern unsafe void DestroyRenderBuffer(Awesomium.RenderBuffer* renderBuffer, UInt32 free);

		/// <summary>
		/// The count is in bytes, and as with C memcpy the two ranges must not overlap.
		/// </summary>
		[DllImport("libc")]
		public static extern unsafe void memcpy(Byte* destination, Byte* source, UInt64 count);

		/// <summary>
		/// The managed name delete is bound to the C runtime's free, so the pointer passed must
		/// come from the C allocator.
		/// </summary>
		[DllImport("libc", EntryPoint = "free")]
		public static extern unsafe void delete(_KeyLParam* keyLParam);

		public static unsafe string ToManagedString(std.NativeString* text)
		{
			// Decodes exactly length bytes from data, so no closing NUL is needed or read; for
			// example, the two bytes C3 A9 give the single char é.
			return Encoding.UTF8.GetString(text->data, text->length);
		}

		public static unsafe string UrlToString(std.NativeUrl* url)
		{
			return ToManagedString(&url->spec);
		}

		public static unsafe UInt32 GetArgCount(std.NativeJSArgs* args)
		{
			return args->count;
		}

		public static unsafe Awesomium.JSValue* GetArg(std.NativeJSArgs* args, UInt32 index)
		{
			// Gives the address of the item inside the native array, not a copy; index must be
			// below GetArgCount.
			return &args->items[index];
		}
	}
}
