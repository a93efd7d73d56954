using FenroRo.ViewModels;

namespace FenroRo.Views;

public partial class AccountsPage : ContentPage
{
    public AccountsPage(AccountsViewModel viewModel)
    {
        InitializeComponent();
        // Every binding in this page's XAML resolves against this container-built view model.
        BindingContext = viewModel;
    }
}
