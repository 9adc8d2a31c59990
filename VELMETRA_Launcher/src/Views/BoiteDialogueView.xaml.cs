/*
 * Forwards the dialog's button clicks to the view model bound as DataContext: Ok answers true, Non
 * answers false.
 */
using System.Windows;
using VELMETRA_Launcher.ViewModels;

namespace VELMETRA_Launcher.Views
{
	/// <summary>
	/// Interaction logic for BoiteDialogueView.xaml
	/// </summary>
	public partial class BoiteDialogueView : Window
	{
		public BoiteDialogueView()
		{
			this.InitializeComponent();
		}

		private void Repondre(bool reponse)
		{
			BoiteDialogueViewModel vm = this.DataContext as BoiteDialogueViewModel;
			// Clicks do nothing when the DataContext is another type or no handler was set.
			if (vm != null && vm.ResponseHandlerFermerBoiteDialogue != null)
				vm.ResponseHandlerFermerBoiteDialogue(reponse);
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			Repondre(true);
		}

		private void NonButton_Click(object sender, RoutedEventArgs e)
		{
			Repondre(false);
		}
	}
}
