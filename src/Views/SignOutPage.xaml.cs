/*
 * Creates the sign-out page from its XAML and binds it to the injected view model.
 */
using FenroRo.ViewModels.Authy;

namespace FenroRo.Views;

public partial class SignOutPage : ContentPage
{
	public SignOutPage(SignOutViewModel viewModel)
	{
		InitializeComponent();
        BindingContext = viewModel;
    }
}
