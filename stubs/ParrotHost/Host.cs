// Stand-in for the Windows platform's start of the app: it builds the MauiApp, sets the platform
// application, makes the window through App and lays out the parrot's canvas, as the WinUI head
// does, then steps the microphone, the speaker and the dispatcher.
using System.Reflection;
using ParrotBuddyApp;
using ParrotBuddyApp.Pages;
using SkiaSharp.Views.Maui.Controls;

namespace ParrotHost;

public sealed class Host
{
    readonly HostDispatcher _dispatcher = new();

    public Host()
    {
        DispatcherProvider.SetCurrent(new HostDispatcherProvider(_dispatcher));
        var app = MauiProgram.CreateMauiApp();
        var platform = new HostPlatformApplication(app, Microphone, Speaker);
        IPlatformApplication.Current = platform;
        Window = (Window)platform.Application.CreateWindow(null);
        Page = (MainPage)((NavigationPage)Window.Page).RootPage;
        ((IView)Find<SKCanvasView>("ParrotCanvas")).Arrange(new Rect(0, 0, 900, 560));
    }

    public Microphone Microphone { get; } = new();
    public Speaker Speaker { get; } = new();
    public Window Window { get; }
    public MainPage Page { get; }

    public T Find<T>(string name) => Page.FindByName<T>(name);

    public void TapParrot()
    {
        var canvas = Find<SKCanvasView>("ParrotCanvas");
        var tap = canvas.GestureRecognizers.OfType<TapGestureRecognizer>().Single();
        // The platform's gesture handler reaches this member; it is not public.
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(tap, [canvas, null]);
    }

    public void Step()
    {
        Microphone.Step();
        Speaker.Step();
        _dispatcher.Step();
    }
}
