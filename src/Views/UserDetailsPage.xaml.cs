/*
 * Builds the user details page and binds its XAML to the injected view model.
 */
using FenroRo.ViewModels.Authy;

namespace FenroRo.Views;

public partial class UserDetailsPage : ContentPage
{
    public UserDetailsPage(UserDetailsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
