/*
 * Moves an amount between two accounts. The transfer command checks the inputs, asks the user to
 * confirm, calls the transaction service and shows its message. It returns to the accounts page
 * only when the result reports success. IsBusy blocks repeated transfers while one is pending.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;

namespace FenroRo.ViewModels;

public partial class TransferTxnViewModel(ITransactionService transactionService) : BaseViewModel
{
    [ObservableProperty] private string? _DestinationAccount;
    [ObservableProperty] private string? _SourceAccount;
    [ObservableProperty] private int _Amount;

    [RelayCommand]
    private async void TransferTxn()
    {
        // Only the destination and a positive amount are checked; the source account may be empty.
        if (string.IsNullOrWhiteSpace(DestinationAccount) || Amount <= 0)
            return;

        if (IsBusy)
            return;

        try
        {
            IsBusy = true;
            var params_transfer = new TransferRequestDto
            {
                DestinationAccount = DestinationAccount,
                SourceAccount = SourceAccount,
                Amount = Amount
            };

            var confirm = await Shell.Current.DisplayAlert(
                "Alert",
                $"Do you want to transfer {Amount} from {SourceAccount} to {DestinationAccount}",
                "Yes",
                "No");

            // Declining returns before the service call, and the finally block still clears
            // IsBusy.
            if (!confirm)
            {
                return;
            }

            var result = await transactionService.TransferTxn(params_transfer);


            // The message is shown for both success and failure, as empty text if none came back.
            await Shell.Current.DisplayAlert("Response", result.Message ?? "", "OK");
            if (result.IsSuccess)
            {
                await Shell.Current.GoToAsync("//AccountsPage");
            }
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
                               $"Error msg : {ex.Message}", "OK");
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async void Cancel()
    {
        // The .. route pops one page off the navigation stack.
        await Shell.Current.GoToAsync("..");
    }
}
