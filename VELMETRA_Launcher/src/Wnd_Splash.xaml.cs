using System.Windows;

namespace VELMETRA_Launcher
{
    /// <summary>
    /// Interaction logic for Wnd_Splash.xaml
    /// </summary>
    public partial class Wnd_Splash : Window
    {
        public Wnd_Splash()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
