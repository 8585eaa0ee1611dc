using Fenneria.Maui.Services;

namespace Fenneria.Maui;

public partial class App : Microsoft.Maui.Controls.Application
{
    public App()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The window always opens on a new MainPage, and the minimums keep the layout from shrinking
    /// below 960 by 640.
    /// </summary>
    protected override Window CreateWindow(IActivationState? activationState) =>
        new Window(new MainPage())
        {
            Title = "fenneria",
            // A sensible desktop default instead of the platform-default sliver that
            // made the window open too narrow to use.
            Width = 1360,
            Height = 900,
            MinimumWidth = 960,
            MinimumHeight = 640,
        };
}
