/*
 * Sets up and launches a .NET MAUI app. MauiProgram builds the host with SkiaSharp drawing, two
 * fonts and Windows-specific PCM audio capture and playback. App then opens the first window, with
 * MainPage inside a navigation bar whose colors come from app resources.
 */
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using ParrotBuddyApp.Audio;
using ParrotBuddyApp.Pages;
using ParrotBuddyApp.Platforms.Windows;
using SkiaSharp.Views.Maui.Controls.Hosting;

namespace ParrotBuddyApp
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        protected override Window CreateWindow(IActivationState activationState)
        {
            // The resource lookups need the dictionary that InitializeComponent loaded in the
            // constructor, and a missing key fails here.
            var navigationPage = new NavigationPage(new MainPage())
            {
                BarBackgroundColor = (Color)Resources["PageBackground"],
                BarTextColor = (Color)Resources["SecondaryText"],
            };

            // Width and Height set the opening size, and the minimums stop the window being
            // resized below 480 by 560.
            return new Window(navigationPage)
            {
                Title = "Parrot Buddy",
                Width = 900,
                Height = 720,
                MinimumWidth = 480,
                MinimumHeight = 560,
            };
        }
    }
}

namespace ParrotBuddyApp
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}

namespace ParrotBuddyApp
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseSkiaSharp()
                .ConfigureFonts(fonts =>
                {
                    // The second argument is the alias that FontFamily values refer to.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                });
            // As singletons, every consumer of either audio interface shares one instance for the
            // app's lifetime.
            builder.Services.AddSingleton<IPcmCapture, WindowsPcmCapture>();
            builder.Services.AddSingleton<IPcmPlayback, WindowsPcmPlayback>();

            return builder.Build();
        }
    }
}
