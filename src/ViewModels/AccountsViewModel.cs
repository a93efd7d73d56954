/*
 * Lists the user's accounts and routes from them to other pages. The constructor starts a load
 * through the account service that fills Accounts on the UI thread, and the refresh command reruns
 * that load. The navigation commands open the float, transfer and details pages, and the details
 * page gets the selected account as a navigation parameter. The summary command fetches a summary
 * for the selected account's name and hands it to the summary page. The load and summary commands
 * set the shared IsBusy flag, and every command returns early while it is set.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;
using SharedModels.ReportModel;

namespace FenroRo.ViewModels;

public partial class AccountsViewModel : BaseViewModel
{
    private readonly IAccountService _accountService;

    /// <summary>
    /// Generated IsRefreshing property; the load resets it whether it succeeds or fails, so a
    /// refresh indicator bound to it always stops.
    /// </summary>
    [ObservableProperty] private bool isRefreshing;

    /// <summary>
    /// The list is changed in place and never reassigned, so bindings to this getter-only
    /// collection see each Clear and Add as a change notification.
    /// </summary>
    public ObservableCollection<DetailedAccountDto> Accounts { get; } = [];

    public AccountsViewModel(IAccountService accountService)
    {
        Title = "Account(s)";
        _accountService = accountService;
        // Starts loading as soon as the view model is built; the call returns at once and the list
        // fills in later.
        GetAccountsList();
    }

    [RelayCommand]
    private void GetAccountsList()
    {
        // Runs on the UI thread; the command returns before the load finishes and its errors are
        // shown by the catch below, not raised to the caller.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // The IsBusy check and set run on the UI thread, so a second refresh stops here while
            // one is loading.
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                var response = await _accountService.GetAllAccounts();

                // Clearing only after the await keeps the old rows on screen until new data
                // arrives, and if the service throws, the old list stays as it was.
                if (Accounts.Count != 0)
                    Accounts.Clear();

                foreach (var account in response)
                    Accounts.Add(account);
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error",
                    $"Error msg : {ex.Message}", "OK");
            }
            finally
            {
                // Both flags are reset whatever the outcome, so a failed load doesn't block later
                // commands or leave the refresh indicator running.
                IsBusy = false;
                IsRefreshing = false;
            }
        });
    }

    [RelayCommand]
    private async Task GoToAddFloat()
    {
        if (IsBusy)
            return;

        try
        {
            await Shell.Current.GoToAsync($"AddFloatPage");
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
                $"Error msg : {ex.Message}", "OK");
        }
    }

    [RelayCommand]
    private async Task GoToTransferTXN()
    {
        if (IsBusy)
            return;

        try
        {
            await Shell.Current.GoToAsync($"TransferTxnPage");
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
                $"Error msg : {ex.Message}", "OK");
        }
    }

    [RelayCommand]
    private async Task GoToAccountDetails(DetailedAccountDto detailedAccountDto)
    {
        if (detailedAccountDto is null)
            return;

        if (IsBusy)
            return;

        try
        {
            // The account is passed in the parameter dictionary under the key DetailedAccountDto,
            // so the target page reads it by that key.
            await Shell.Current.GoToAsync($"AccountDetailsPage", true,
                new Dictionary<string, object>
                {
                    { "DetailedAccountDto", detailedAccountDto }
                });
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
                $"Error msg : {ex.Message}", "OK");
        }
    }


    [RelayCommand]
    public async Task AccountNfloatSummaryAsync(DetailedAccountDto detailedAccountDto,
        CancellationToken cancellationToken = default)
    {
        if (detailedAccountDto is null)
            return;

        if (IsBusy)
            return;

        try
        {
            IsBusy = true;

            // The summary request is keyed by the account's AccountName, which is sent as
            // UserName.
            AccountNfloatDto accountNfloatDto = new() { UserName = detailedAccountDto.AccountName };
            var accountNfloatSummaryDto = await _accountService.AccountNfloatSummary(accountNfloatDto);

            // A null result is reported as an error and the summary page is not opened.
            if (accountNfloatSummaryDto != null)
            {
                await Shell.Current.GoToAsync($"AccountNfloatSummaryPage", true,
                                new Dictionary<string, object>
                                {
            {"AccountNfloatSummaryDto", accountNfloatSummaryDto}
                                });
            }
            else
            {
                await Shell.Current.DisplayAlert("Error",
                      $"Failed to retrieve account summary.", "OK");
            }
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
                $"Error msg: {ex.Message}", "OK");
        }
        finally
        {
            // Cleared only after the navigation or the alert has finished, so other commands stay
            // blocked until then.
            IsBusy = false;
        }
    }
}
