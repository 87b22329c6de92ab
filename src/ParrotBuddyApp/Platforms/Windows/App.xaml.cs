/*
 * Windows host that loads its XAML and hands building the MAUI app to MauiProgram.CreateMauiApp.
 */
namespace ParrotBuddyApp.WinUI;

/// <summary>
/// WinUI application host.
/// </summary>
public partial class App : Microsoft.Maui.MauiWinUIApplication
{
    public App() => InitializeComponent();

    protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() =>
        MauiProgram.CreateMauiApp();
}
