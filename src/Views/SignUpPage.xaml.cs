/*
 * Creates the sign-up page from its XAML and binds it to the injected view model.
 */
using FenroRo.ViewModels;

namespace FenroRo.Views;

public partial class SignUpPage : ContentPage
{
	public SignUpPage(SignupViewModel viewmodel)
	{
		InitializeComponent();
        BindingContext = viewmodel;
    }
}
