/*
 * Checks the wrappers' lifetime and their event delivery. Disposing a view, core or config a
 * second time must not throw. Events raised on a page are held until the core's Update and then
 * reach the handlers in raise order, with non-ASCII text intact and numbers turned into their
 * typed values. An event reaches only the listener set on the view that raised it.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using QuaneBex;
using Xunit;

public unsafe class ViewTests
{
	[Fact]
	public void DisposingTwiceIsHarmless()
	{
		// Each object is disposed twice, in the reverse order of creation.
		var config = new WebCoreConfig();
		var core = new WebCore(config);
		var view = core.CreateWebView(4, 4);
		view.Dispose();
		view.Dispose();
		core.Dispose();
		core.Dispose();
		config.Dispose();
		config.Dispose();
	}

	[Fact]
	public void HandlersGetTheRaisedValuesInOrderOnUpdate()
	{
		using var core = new WebCore();
		using var view = core.CreateWebView(8, 8);
		using var listener = new WebViewListener();
		var got = new List<string>();
		listener.ReceiveTitle += (title, frameName) => got.Add($"title {title} {frameName}");
		listener.BeginNavigation += (url, frameName) => got.Add($"navigation {url} {frameName}");
		listener.Callback += (objectName, callbackName, args) => got.Add($"callback {objectName}.{callbackName}({string.Join(", ", args.Select(arg => arg.ToString()))})");
		listener.ChangeCursor += cursor => got.Add($"cursor {cursor}");
		listener.RequestMove += (x, y) => got.Add($"move {x} {y}");
		listener.ChangeKeyboardFocus += isFocused => got.Add($"focus {isFocused}");
		view.SetListener(listener);

		Awesomium.WebView* page = view.ToNative();
		// Non-ASCII title and frame name test the UTF-8 path from the NUL-closed bytes back to
		// managed strings.
		Page.Raise(page, Event.ReceiveTitle, 0, 0, "Grüße – 日本", "fenêtre");
		Page.Raise(page, Event.BeginNavigation, 0, 0, "http://localhost/ä?q=1", "main");
		Page.Raise(page, Event.Callback, 0, 0, "app", "sum", "1", "zwei");
		// The handler gets the value as CursorType, which formats as its name, CursorHand.
		Page.Raise(page, Event.ChangeCursor, (int)CursorType.CursorHand, 0);
		// a and b become x and y, and the negative y is kept as -3.
		Page.Raise(page, Event.RequestMove, 12, -3);
		// a = 1 reaches the handler as true.
		Page.Raise(page, Event.ChangeKeyboardFocus, 1, 0);
		core.Update();

		Assert.Equal(new[]
		{
			"title Grüße – 日本 fenêtre",
			"navigation http://localhost/ä?q=1 main",
			"callback app.sum(1, zwei)",
			"cursor CursorHand",
			"move 12 -3",
			"focus True"
		}, got);
	}

	[Fact]
	public void EventsWaitForUpdateAndReachOnlyTheirViewsHandlers()
	{
		using var core = new WebCore();
		using var view = core.CreateWebView(8, 8);
		using var other = core.CreateWebView(8, 8);
		using var listener = new WebViewListener();
		using var otherListener = new WebViewListener();
		JSValue[] args = null;
		var otherGot = new List<string>();
		listener.Callback += (objectName, callbackName, values) => args = values;
		otherListener.ReceiveTitle += (title, frameName) => otherGot.Add(title);
		otherListener.Callback += (objectName, callbackName, values) => otherGot.Add(callbackName);
		view.SetListener(listener);
		other.SetListener(otherListener);

		// The view's listener has no ReceiveTitle handler.
		Page.Raise(view.ToNative(), Event.ReceiveTitle, 0, 0, "title", "");
		// A callback with only its two names gives an empty argument array, not null.
		Page.Raise(view.ToNative(), Event.Callback, 0, 0, "app", "ping");
		// Nothing has been delivered before Update.
		Assert.Null(args);

		core.Update();
		Assert.NotNull(args);
		Assert.Empty(args);
		// The other view's listener got neither the title nor the callback raised on the first
		// view.
		Assert.Empty(otherGot);
	}
}
