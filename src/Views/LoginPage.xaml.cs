using FenroRo.ViewModels;

namespace FenroRo.Views;

public partial class LoginPage : ContentPage
{
    public LoginPage(LoginViewModel viewModel)
    {
        InitializeComponent();
        // Bindings in the XAML resolve against this view model, a fresh one on each resolve.
        BindingContext = viewModel;
    }
}
