/* Stand-in for the native web engine: a small C library with real state (configs, cores, views with a
 * blank canvas, a queue of events per view) and a page side that plays what loaded pages and the user
 * make the engine do. It loads, renders and runs nothing. */
#include <stdlib.h>
#include <string.h>

typedef struct { char *data; int length; } NativeString;
typedef struct { NativeString spec; } NativeUrl;
typedef struct { NativeString text; } JSValue;
typedef struct { JSValue *items; unsigned count; } NativeJSArgs;
typedef struct { unsigned char *buffer; int width, height, rowSpan; } RenderBuffer;
typedef struct { int enablePlugins, logLevel, saveCacheAndCookies, maxCacheSize, disableSameOriginPolicy; } Config;

/* One function pointer per listener callback, in the order of the Event numbers below. */
typedef struct { void *fn[15]; } Listener;
enum { BeginNavigation, BeginLoading, FinishLoading, Callback, ReceiveTitle, ChangeTooltip, ChangeCursor,
	ChangeKeyboardFocus, ChangeTargetURL, OpenExternalLink, WebViewCrashed, PluginCrashed, RequestMove,
	GetPageContents, DOMReady };

typedef struct Event { struct Event *next; int kind, a, b, count; NativeString texts[]; } Event;
typedef struct Core Core;
typedef struct View { Core *core; struct View *next; const Listener *listener; int width, height;
	unsigned char *canvas; Event *first, *last; } View;
struct Core { Config config; View *views; };

Config *CreateWebCoreConfig(void)
{
	Config *config = calloc(1, sizeof *config);
	config->logLevel = 1;
	config->saveCacheAndCookies = 1;
	return config;
}

void DestroyWebCoreConfig(Config *config, unsigned flags) { if (flags & 1u) free(config); }
void SetEnablePlugins(Config *config, int value) { config->enablePlugins = value; }
void SetLogLevel(Config *config, int value) { config->logLevel = value; }
void SetSaveCacheAndCookies(Config *config, int value) { config->saveCacheAndCookies = value; }
void SetMaxCacheSize(Config *config, int value) { config->maxCacheSize = value; }
void SetDisableSameOriginPolicy(Config *config, int value) { config->disableSameOriginPolicy = value; }

Core *CreateWebCore(const Config *config)
{
	Core *core = calloc(1, sizeof *core);
	core->config = *config;
	return core;
}

void DestroyWebCore(Core *core, unsigned flags)
{
	for (View *view = core->views; view; view = view->next)
		view->core = NULL;
	if (flags & 1u)
		free(core);
}

View *CreateWebView(Core *core, int width, int height)
{
	View *view = calloc(1, sizeof *view);
	view->core = core;
	view->width = width;
	view->height = height;
	view->canvas = calloc((size_t)width * height, 4);
	view->next = core->views;
	core->views = view;
	return view;
}

/* Calls the listener's function for the event; a url is passed as the text at its place. */
static void Dispatch(const Listener *listener, Event *event)
{
	void *fn = listener->fn[event->kind];
	NativeString *t = event->texts;
	switch (event->kind) {
	case FinishLoading: case WebViewCrashed: case DOMReady:
		((void (*)(void))fn)(); break;
	case ChangeTooltip: case ChangeTargetURL: case PluginCrashed:
		((void (*)(void *))fn)(t); break;
	case BeginNavigation: case ReceiveTitle: case OpenExternalLink: case GetPageContents:
		((void (*)(void *, void *))fn)(t, t + 1); break;
	case BeginLoading:
		((void (*)(void *, void *, int, void *))fn)(t, t + 1, event->a, t + 2); break;
	case Callback: {
		NativeJSArgs args = { (JSValue *)(t + 2), (unsigned)event->count - 2 };
		((void (*)(void *, void *, NativeJSArgs *))fn)(t, t + 1, &args); break;
	}
	case ChangeCursor: case ChangeKeyboardFocus:
		((void (*)(int))fn)(event->a); break;
	case RequestMove:
		((void (*)(int, int))fn)(event->a, event->b); break;
	}
}

/* Delivers the view's events, in the order raised, to its listener; with none they are dropped. */
static void Deliver(View *view)
{
	while (view->first) {
		Event *event = view->first;
		view->first = event->next;
		if (view->listener)
			Dispatch(view->listener, event);
		for (int i = 0; i < event->count; i++)
			free(event->texts[i].data);
		free(event);
	}
}

void DestroyWebView(View *view, unsigned flags)
{
	if (view->core)
		for (View **link = &view->core->views; *link; link = &(*link)->next)
			if (*link == view) { *link = view->next; break; }
	view->listener = NULL;
	Deliver(view);
	free(view->canvas);
	if (flags & 1u)
		free(view);
}

void SetListener(View *view, const Listener *listener) { view->listener = listener; }

void Update(Core *core)
{
	for (View *view = core->views; view; view = view->next)
		Deliver(view);
}

RenderBuffer *Render(View *view)
{
	RenderBuffer *buffer = malloc(sizeof *buffer);
	size_t size = (size_t)view->width * view->height * 4;
	buffer->buffer = malloc(size);
	memcpy(buffer->buffer, view->canvas, size);
	buffer->width = view->width;
	buffer->height = view->height;
	buffer->rowSpan = view->width * 4;
	return buffer;
}

void DestroyRenderBuffer(RenderBuffer *buffer, unsigned flags)
{
	free(buffer->buffer);
	if (flags & 1u)
		free(buffer);
}

/* Page side: the view raises a listener callback with the texts (copied; count of them back to back,
 * each closed by a NUL) and numbers given. A JS callback's texts are its object name, its callback
 * name, then its arguments. */
void Raise(View *view, int kind, const char *texts, int count, int a, int b)
{
	Event *event = calloc(1, sizeof *event + count * sizeof(NativeString));
	event->kind = kind;
	event->a = a;
	event->b = b;
	event->count = count;
	for (int i = 0; i < count; i++) {
		event->texts[i].length = (int)strlen(texts);
		event->texts[i].data = strdup(texts);
		texts += event->texts[i].length + 1;
	}
	if (view->first)
		view->last->next = event;
	else
		view->first = event;
	view->last = event;
}

/* Page side: paints a rectangle of the canvas in one 4-byte colour, clipped to the canvas. */
void Paint(View *view, int x, int y, int width, int height, unsigned color)
{
	int right = x + width < view->width ? x + width : view->width;
	int bottom = y + height < view->height ? y + height : view->height;
	for (int row = y < 0 ? 0 : y; row < bottom; row++)
		for (int column = x < 0 ? 0 : x; column < right; column++)
			memcpy(view->canvas + ((size_t)row * view->width + column) * 4, &color, 4);
}
