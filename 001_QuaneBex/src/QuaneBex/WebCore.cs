/*
 * Wraps a native engine config and a native engine core, each held as a raw pointer and released
 * only by Dispose. A WebCoreConfig starts with the engine defaults and each setter writes straight
 * into the native config. WebCore builds its native core from a config's pointer, then hands out
 * WebView wrappers around native views it creates and forwards Update calls to the native core.
 */
using System;

namespace QuaneBex
{
	public class WebCoreConfig : IDisposable
	{
		private unsafe Awesomium.WebCoreConfig* webCoreConfig;

		private unsafe void DeleteWebCoreConfig()
		{
			// The null check followed by resetting to null makes a second Dispose call a no-op
			// instead of destroying the same native config twice.
			if (webCoreConfig != null)
				NativeMethods.DestroyWebCoreConfig(webCoreConfig, 1u);

			webCoreConfig = null;
		}

		public unsafe WebCoreConfig(Awesomium.WebCoreConfig* webCoreConfig)
		{
			this.webCoreConfig = webCoreConfig;
		}

		/// <summary>
		/// Makes a native config holding the engine's defaults.
		/// </summary>
		public unsafe WebCoreConfig()
			: this(NativeMethods.CreateWebCoreConfig())
		{
		}

		public unsafe void SetEnablePlugins(bool enablePlugins)
		{
			NativeMethods.SetEnablePlugins(webCoreConfig, enablePlugins);
		}

		public unsafe void SetLogLevel(Awesomium.LogLevel logLevel)
		{
			NativeMethods.SetLogLevel(webCoreConfig, logLevel);
		}

		public unsafe void SetSaveCacheAndCookies(bool saveCacheAndCookies)
		{
			NativeMethods.SetSaveCacheAndCookies(webCoreConfig, saveCacheAndCookies);
		}

		public unsafe void SetMaxCacheSize(Int32 maxCacheSize)
		{
			NativeMethods.SetMaxCacheSize(webCoreConfig, maxCacheSize);
		}

		public unsafe void SetDisableSameOriginPolicy(bool disableSameOriginPolicy)
		{
			NativeMethods.SetDisableSameOriginPolicy(webCoreConfig, disableSameOriginPolicy);
		}

		internal unsafe Awesomium.WebCoreConfig* ToNative()
		{
			return webCoreConfig;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				DeleteWebCoreConfig();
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
	public partial class WebCore : IDisposable
	{
		private unsafe Awesomium.WebCore* webCore;

		private unsafe void DeleteWebCore()
		{
			if (webCore != null)
				NativeMethods.DestroyWebCore(webCore, 1u);

			webCore = null;
		}

		private unsafe void Initialize(WebCoreConfig webCoreConfig)
		{
			// The config's native pointer is read here at creation time, so the config must still
			// be undisposed when the WebCore is constructed.
			webCore = NativeMethods.CreateWebCore(webCoreConfig.ToNative());
		}

		public WebCore(WebCoreConfig webCoreConfig)
		{
			Initialize(webCoreConfig);
		}

		public WebCore()
		{
			Initialize(new WebCoreConfig());
		}

		public unsafe WebView CreateWebView(Int32 width, Int32 height)
		{
			// Each call makes a new native view, and the returned WebView owns it and must be
			// disposed by the caller.
			return new WebView(NativeMethods.CreateWebView(webCore, width, height));
		}

		public unsafe void Update()
		{
			NativeMethods.Update(webCore);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				DeleteWebCore();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
