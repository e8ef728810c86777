using System;
using System.Linq;
using Engine;
using QuaneBex;

/// <summary>
/// Uses the wrapper as a caller would, on the engine stand-in: a page raises events with the values
/// given on the command line (a title, a URL, then JS callback arguments) and paints a rectangle; the
/// listener's handlers print the events on Update, and the rectangle is copied out of the render.
/// </summary>
internal static class Program
{
	private static unsafe void Main(string[] args)
	{
		string title = args.Length > 0 ? args[0] : "Example";
		string url = args.Length > 1 ? args[1] : "http://localhost/";

		using var config = new WebCoreConfig();
		config.SetEnablePlugins(false);
		config.SetLogLevel(Awesomium.LogLevel.Normal);
		config.SetSaveCacheAndCookies(false);
		config.SetMaxCacheSize(1 << 20);
		config.SetDisableSameOriginPolicy(false);
		using var core = new WebCore(config);
		using var view = core.CreateWebView(16, 8);
		using var listener = new WebViewListener();
		listener.BeginNavigation += (target, frameName) => Console.WriteLine($"BeginNavigation {target} frame '{frameName}'");
		listener.BeginLoading += (target, frameName, statusCode, mimeType) => Console.WriteLine($"BeginLoading {target} frame '{frameName}' {statusCode} {mimeType}");
		listener.FinishLoading += () => Console.WriteLine("FinishLoading");
		listener.Callback += (objectName, callbackName, values) => Console.WriteLine($"Callback {objectName}.{callbackName}({string.Join(", ", values.Select(value => value.ToString()))})");
		listener.ReceiveTitle += (text, frameName) => Console.WriteLine($"ReceiveTitle {text} frame '{frameName}'");
		listener.ChangeTooltip += tooltip => Console.WriteLine($"ChangeTooltip {tooltip}");
		listener.ChangeCursor += cursor => Console.WriteLine($"ChangeCursor {cursor}");
		listener.ChangeKeyboardFocus += isFocused => Console.WriteLine($"ChangeKeyboardFocus {isFocused}");
		listener.ChangeTargetURL += target => Console.WriteLine($"ChangeTargetURL {target}");
		listener.OpenExternalLink += (target, source) => Console.WriteLine($"OpenExternalLink {target} from {source}");
		listener.WebViewCrashed += () => Console.WriteLine("WebViewCrashed");
		listener.PluginCrashed += pluginName => Console.WriteLine($"PluginCrashed {pluginName}");
		listener.RequestMove += (x, y) => Console.WriteLine($"RequestMove {x} {y}");
		listener.GetPageContents += (target, contents) => Console.WriteLine($"GetPageContents {target}: {contents}");
		listener.DOMReady += () => Console.WriteLine("DOMReady");
		view.SetListener(listener);

		// The page side of the stand-in plays what a loaded page would make the engine do.
		Awesomium.WebView* page = view.ToNative();
		Page.Raise(page, Event.BeginNavigation, 0, 0, url, "");
		Page.Raise(page, Event.BeginLoading, 200, 0, url, "", "text/html");
		Page.Raise(page, Event.ReceiveTitle, 0, 0, title, "");
		Page.Raise(page, Event.DOMReady, 0, 0);
		Page.Raise(page, Event.Callback, 0, 0, new[] { "app", "send" }.Concat(args.Skip(2)).ToArray());
		Page.Raise(page, Event.ChangeCursor, (int)CursorType.CursorHand, 0);
		Page.Raise(page, Event.FinishLoading, 0, 0);
		var rect = new Rect { X = 2, Y = 1, Width = 3, Height = 2 };
		Page.Paint(page, rect.X, rect.Y, rect.Width, rect.Height, 0xFF336699);

		core.Update();
		RenderBuffer buffer = view.Render();
		byte[] pixels = new byte[buffer.RowSpan() * buffer.Height()];
		fixed (byte* pinned = pixels)
			buffer.CopyArea(pinned, buffer.RowSpan(), rect);

		for (int y = rect.Y; y < rect.Y + rect.Height; y++)
			Console.WriteLine($"Copied row {y}: {BitConverter.ToString(pixels, y * buffer.RowSpan() + rect.X * 4, rect.Width * 4)}");
	}
}
