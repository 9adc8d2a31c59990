/*
 * Code-behind for the client information window: Close closes it, and Validate calls Valider on
 * the DataContext, which must be an InfosClientViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using ZalraNex;
using PridaTec;

namespace VELMETRA_Launcher.Views
{
	/// <summary>
	/// Interaction logic for InfosClientView.xaml
	/// </summary>
	public partial class InfosClientView	: Window
	{
		public InfosClientView()
		{
			this.InitializeComponent();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void ValiderButton_Click(object sender, RoutedEventArgs e)
		{
			((ViewModels.InfosClientViewModel)this.DataContext).Valider();
		}
	}
}
