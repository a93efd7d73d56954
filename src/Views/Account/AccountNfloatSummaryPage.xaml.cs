/*
 * Page that binds its layout to the summary view model passed in; XAML compilation is skipped, so
 * InitializeComponent parses the markup at runtime.
 */
using FenroRo.ViewModels.Account;
using Microsoft.Maui.Controls.Xaml;

namespace FenroRo.Views.Account;

[XamlCompilation(XamlCompilationOptions.Skip)]
public partial class AccountNfloatSummaryPage : ContentPage
{
	public AccountNfloatSummaryPage(AccountNfloatSummaryViewModel viewmodel)
	{
		InitializeComponent();
		BindingContext = viewmodel;
	}
}
