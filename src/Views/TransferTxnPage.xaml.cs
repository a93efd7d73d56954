using FenroRo.ViewModels;

namespace FenroRo.Views;

public partial class TransferTxnPage : ContentPage
{
    public TransferTxnPage(TransferTxnViewModel viewModel)
    {
        InitializeComponent();
        // The page holds no state of its own; its bindings read the view model.
        BindingContext = viewModel;
    }
}
