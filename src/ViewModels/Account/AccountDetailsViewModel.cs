/*
 * Backs an account details page that receives a DetailedAccountDto through Shell navigation. Its
 * edit command builds an update request from that account, sends it through IAccountService and
 * shows the reply's message. Its cancel command navigates one level back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;

namespace FenroRo.ViewModels.Account
{ 
    [QueryProperty(nameof(DetailedAccountDto), "DetailedAccountDto")]
    public partial class AccountDetailsViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;

        /// <summary>
        /// Filled by the QueryProperty above from the "DetailedAccountDto" navigation parameter.
        /// The generated property is what the commands read.
        /// </summary>
        [ObservableProperty]
        DetailedAccountDto _DetailedAccountDto;

        public AccountDetailsViewModel(IAccountService accountService)
        {
            _accountService = accountService;
        }

        [RelayCommand]
        async void EditAccount()
        {
            if(DetailedAccountDto != null)
            {
                // Stops a second tap from starting another request while one is in flight. The
                // finally block clears the flag even when the call throws.
                if (IsBusy) return;

                try
                {
                    IsBusy = true;
                    // The request body carries the account passed in through navigation.
                    UpdateAccountDto model = new UpdateAccountDto { AccountName = DetailedAccountDto.AccountName };
                    ResponseManager response = await _accountService.EditAccount(model);
                    // Only the message is shown, and the page stays open whether or not the update
                    // succeeded.
                    await Shell.Current.DisplayAlert("Response", response.Message, "OK");
                }
                catch (Exception ex)
                {
                    await Shell.Current.DisplayAlert("Error", "Error msg: " + ex.Message, "OK");
                }
                finally
                {
                    IsBusy = false;
                }
            }
            else
            {
                await Shell.Current.DisplayAlert("Response", "Transaction not in a failed state", "OK");
            }
        }

        [RelayCommand]
        async void Cancel()
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
