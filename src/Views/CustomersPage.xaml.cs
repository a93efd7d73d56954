/*
 * Builds the page's XAML layout, then binds it to the supplied customers view model.
 */
namespace FenroRo.Views;

using FenroRo.ViewModels;

public partial class CustomersPage : ContentPage
{
    public CustomersPage(CustomersViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
