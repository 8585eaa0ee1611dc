/*
 * The root page App places in its window; the constructor builds the page's content from its XAML
 * markup.
 */
namespace Fenneria.Maui;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();
    }
}
