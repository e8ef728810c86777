/*
 * Each test paints a view with Page.Paint, renders it, and copies an area with CopyArea into a
 * caller buffer prefilled with 0xEE. The copy is then compared with a buffer built the same way by
 * Painted, so both the copied bytes and every byte that must stay 0xEE are checked.
 */
using System;
using System.Linq;
using Engine;
using QuaneBex;
using Xunit;

public unsafe class RenderTests
{
	/// <summary>
	/// Four bytes per pixel and no row padding, so RowSpan is 40.
	/// </summary>
	private const int Width = 10, Height = 6, RowSpan = Width * 4;
	private const uint Colour = 0x11223344;

	// A caller buffer of the render's layout, with a tail past it, filled with 0xEE.
	private static byte[] Prefilled()
	{
		// 40 × 6 + 16 = 256 bytes; a write past the last row would show up in the 16-byte tail.
		return Enumerable.Repeat((byte)0xEE, RowSpan * Height + 16).ToArray();
	}

	private static byte[] Copy(RenderBuffer buffer, Rect rect)
	{
		byte[] caller = Prefilled();
		// fixed pins the array so the GC cannot move it while CopyArea writes through the pointer.
		fixed (byte* pinned = caller)
			buffer.CopyArea(pinned, RowSpan, rect);
		return caller;
	}

	private static byte[] Painted(int x, int y, int width, int height)
	{
		byte[] bytes = Prefilled();
		for (int row = y; row < y + height; row++)
			for (int column = x; column < x + width; column++)
				BitConverter.GetBytes(Colour).CopyTo(bytes, row * RowSpan + column * 4);
		return bytes;
	}

	[Fact]
	public void PaintedRectangleCopiesToTheSameOffset()
	{
		using var config = new WebCoreConfig();
		config.SetEnablePlugins(true);
		config.SetLogLevel(Awesomium.LogLevel.Verbose);
		config.SetSaveCacheAndCookies(false);
		config.SetMaxCacheSize(1 << 20);
		config.SetDisableSameOriginPolicy(true);
		using var core = new WebCore(config);
		using var view = core.CreateWebView(Width, Height);
		Page.Paint(view.ToNative(), 2, 1, 3, 2, Colour);

		RenderBuffer buffer = view.Render();

		Assert.Equal((Width, Height, RowSpan), (buffer.Width(), buffer.Height(), buffer.RowSpan()));
		Assert.Equal(Painted(2, 1, 3, 2), Copy(buffer, new Rect { X = 2, Y = 1, Width = 3, Height = 2 }));
	}

	[Fact]
	public void CopyAreaClipsAtTheEdgesAndCopiesWholeRows()
	{
		using var core = new WebCore();
		using var view = core.CreateWebView(Width, Height);
		Page.Paint(view.ToNative(), 0, 0, Width, Height, Colour);
		RenderBuffer buffer = view.Render();

		// The 5×5 rectangle at (7,4) runs past the 10×6 canvas, so only columns 7–9 of rows 4–5
		// are copied, the same bytes as a 3×2 paint.
		Assert.Equal(Painted(7, 4, 3, 2), Copy(buffer, new Rect { X = 7, Y = 4, Width = 5, Height = 5 }));
		// A full-width rectangle copies rows 2 to 4 in whole, all 40 bytes each.
		Assert.Equal(Painted(0, 2, Width, 3), Copy(buffer, new Rect { X = 0, Y = 2, Width = Width, Height = 3 }));
	}

	[Fact]
	public void SecondRenderReturnsTheSameBufferWithTheNewImage()
	{
		using var core = new WebCore();
		using var view = core.CreateWebView(Width, Height);
		RenderBuffer first = view.Render();
		Page.Paint(view.ToNative(), 1, 1, 2, 2, Colour);

		RenderBuffer second = view.Render();

		// Render returns the same RenderBuffer object, and it shows the paint made after the first
		// call.
		Assert.Same(first, second);
		Assert.Equal(Painted(1, 1, 2, 2), Copy(second, new Rect { X = 1, Y = 1, Width = 2, Height = 2 }));
	}
}
