using FenroRo.ViewModels;

namespace FenroRo.Views;

public partial class AddTransactionPage : ContentPage
{
    public AddTransactionPage(AddTxnViewModel viewModel)
    {
        InitializeComponent();
        // The view model arrives from the container, registered transient in MauiProgram.
        BindingContext = viewModel;
    }
}
