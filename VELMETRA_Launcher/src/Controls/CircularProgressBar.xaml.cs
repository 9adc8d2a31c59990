using System.Windows.Controls;

namespace VELMETRA_Launcher.Controls
{
    /// <summary>
    /// Interaction logic for CircularProgressBar.xaml
    /// </summary>
    public partial class CircularProgressBar : UserControl
    {
        public CircularProgressBar()
        {
            // Loads the XAML. Named elements exist only after this call.
            InitializeComponent();
        }
    }
}
