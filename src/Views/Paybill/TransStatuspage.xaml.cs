/*
 * Builds the page's XAML, then binds it to the injected TransStatusViewModel.
 */
using FenroRo.ViewModels.Paybill;

namespace FenroRo.Views.Paybill;

public partial class TransStatuspage : ContentPage
{
	
	public TransStatuspage(TransStatusViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	}
}
