// Stand-in for the Elysium theme library (not served by NuGet). A plain stand-in: it lets the
// program's window, progress bar and theme call run with WPF's own look; it does not restyle.
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.codeplex.com/elysium", "Elysium.Controls")]

namespace Elysium
{
    public enum Theme
    {
        Light
    }

    public static class AccentBrushes
    {
        public static readonly Brush Blue = new SolidColorBrush(Color.FromRgb(0x1B, 0xA1, 0xE2));
    }

    public static class Manager
    {
        /// <summary>
        /// Puts the accent and contrast brushes into the application's resources.
        /// </summary>
        public static void Apply(Application application, Theme theme, Brush accentBrush, Brush contrastBrush)
        {
            application.Resources["AccentBrush"] = accentBrush;
            application.Resources["ContrastBrush"] = contrastBrush;
        }
    }
}

namespace Elysium.Controls
{
    public class Window : System.Windows.Window
    {
    }

    public class ProgressBar : System.Windows.Controls.ProgressBar
    {
    }
}
