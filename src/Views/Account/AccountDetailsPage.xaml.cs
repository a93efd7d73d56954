/*
 * Page that loads its XAML layout, then binds it to the view model passed in.
 */
using FenroRo.ViewModels.Account;

namespace FenroRo.Views.Account;

public partial class AccountDetailsPage : ContentPage
{
	public AccountDetailsPage(AccountDetailsViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	}
}
