/*
 * Content page whose constructor only loads its XAML-defined layout.
 */
namespace ParrotBuddyApp.Pages;

public partial class HowToPlayPage : ContentPage
{
    public HowToPlayPage()
    {
        InitializeComponent();
    }
}
