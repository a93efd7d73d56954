/*
 * Builds the page's XAML layout, then binds it to the view model passed in.
 */
namespace FenroRo.Views.Paybill;

public partial class DetailsPaybillPage : ContentPage
{
	public DetailsPaybillPage(ViewModels.Paybill.DetailsPaybillViewModel viewModel)
	{
		InitializeComponent();
		
		BindingContext = viewModel;
	}
}
