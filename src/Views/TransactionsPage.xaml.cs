/*
 * Page code-behind that binds to an injected view model and turns list selection or a button click
 * into Shell navigation, passing a transaction object under the key "DetailedTransactionDto".
 */
using FenroRo.ViewModels;
using SharedModels;
using CommunityToolkit.Mvvm.Input;

namespace FenroRo.Views;

public partial class TransactionsPage : ContentPage
{
    public TransactionsPage(TransactionsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
    private async void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // When the selection is cleared, FirstOrDefault yields null, and that null is still sent.
        var navigationParam = new Dictionary<string, object>
        {
            {nameof(DetailedTransactionDto), e.CurrentSelection.FirstOrDefault() as DetailedTransactionDto}
        };
        await Shell.Current.GoToAsync(nameof(TxnDetailsPage), navigationParam);
    }
    private async void NewTXN_Clicked(object? sender, EventArgs e)
    {
        // The add page gets a new empty transaction object instead of a selected one.
        var navigationParam = new Dictionary<string, object>
        {
            {nameof(DetailedTransactionDto), new DetailedTransactionDto()}
        };
        await Shell.Current.GoToAsync(nameof(AddTransactionPage), navigationParam);
    }
}
