/*
 * Builds the page from its XAML and binds it to the supplied view model.
 */
using FenroRo.ViewModels.Paybill;

namespace FenroRo.Views;

public partial class PaybillsPage : ContentPage
{
    public PaybillsPage(PaybillsViewModel viewModel)
    {
        InitializeComponent();

        BindingContext = viewModel;
    }
}
