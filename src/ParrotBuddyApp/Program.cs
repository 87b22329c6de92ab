using System.Runtime.CompilerServices;
using SkiaSharp;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using SkiaSharp.Views.Maui.Controls.Hosting;

namespace ParrotBuddyApp
{
    public partial class App : global::Microsoft.Maui.Controls.Application
    {
        public App()
        {
            // Loads the merged Colors and Styles dictionaries, which the implicit page and control
            // styles need before CreateWindow builds MainPage.
            InitializeComponent();
        }

        protected override global::Microsoft.Maui.Controls.Window CreateWindow(global::Microsoft.Maui.IActivationState activationState)
        {
            var shell = new global::Microsoft.Maui.Controls.NavigationPage(new global::ParrotBuddyApp.Pages.MainPage())
            {
                // These hard-coded colours repeat PageBackground and SecondaryText from
                // Colors.xaml, so a theme change must edit both places.
                BarBackgroundColor = global::Microsoft.Maui.Graphics.Color.FromArgb("#2A1840"),
                BarTextColor = global::Microsoft.Maui.Graphics.Color.FromArgb("#FFD166"),
            };

            return new global::Microsoft.Maui.Controls.Window(shell)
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
    public partial class AppShell : global::Microsoft.Maui.Controls.Shell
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
        public static global::Microsoft.Maui.Hosting.MauiApp CreateMauiApp()
        {
            var builder = global::Microsoft.Maui.Hosting.MauiApp.CreateBuilder();
            builder
                .UseMauiApp<global::ParrotBuddyApp.App>()
                .UseSkiaSharp()
                .ConfigureFonts(fonts =>
                {
                    // The aliases must match the FontFamily values in Styles.xaml; renaming one
                    // leaves styled labels or buttons on the default font.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                });
            builder.Services.AddSingleton<global::ParrotBuddyApp.Audio.IPcmCapture, global::ParrotBuddyApp.Platforms.Windows.WindowsPcmCapture>();
            builder.Services.AddSingleton<global::ParrotBuddyApp.Audio.IPcmPlayback, global::ParrotBuddyApp.Platforms.Windows.WindowsPcmPlayback>();

            return builder.Build();
        }
    }
}
