/*
 * Page that takes its view model through the constructor and binds to it.
 */
using FenroRo.ViewModels;

namespace FenroRo.Views;

public partial class SearchTxnPage : ContentPage
{
	public SearchTxnPage(SearchTxnViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	}
}
