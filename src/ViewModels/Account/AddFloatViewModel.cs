/*
 * Collects an amount, a destination account and a mobile number for a float top-up. After the user
 * confirms, it sends them as a payment push request through IAccountService. It shows the reply's
 * message and returns to the accounts page only on success.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;

namespace FenroRo.ViewModels.Account
{
    public partial class AddFloatViewmodel : BaseViewModel
    {
        private readonly IAccountService _accountService;
        /// <summary>
        /// All three inputs stay strings and go into the request unparsed.
        /// </summary>
        [ObservableProperty]
        string _Amount;

        [ObservableProperty]
        string _DestAccount;

        [ObservableProperty]
        string _MpesaNo;

        public AddFloatViewmodel(IAccountService accountService)
        {
            _accountService = accountService;
        }
        [RelayCommand]
        async void AddFloat()
        {
            // Proceeds only when all three fields are filled.
            if(Amount != null && DestAccount != null && MpesaNo != null){

                // Keeps overlapping submissions from starting while one is running. This check
                // sits after the field check, so empty fields return without touching IsBusy.
                if (IsBusy) return;
                try
                {
                    IsBusy = true;
                    SharedModels.Mpesa.MpesaExpress.PushRequest model = new()
                    {
                        Amount = Amount,
                        AccountReference = DestAccount,
                        PhoneNumber = MpesaNo
                    };
                    // If the user answers No, the method returns before any request is sent, and
                    // the finally block still resets IsBusy.
                    bool answer = await Shell.Current.DisplayAlert("Alert", "Click Yes to proceed or No to cancel", "Yes", "No");
                    if (answer == false)
                        return;

                    ResponseManager response = await _accountService.AddFloat(model);
                    await Shell.Current.DisplayAlert("Response", response.Message, "OK");
                    // The absolute route "//AccountsPage" is taken only when IsSuccess is true. On
                    // failure the form stays filled so the user can retry.
                    if (response.IsSuccess == true)
                        await Shell.Current.GoToAsync("//AccountsPage");

                }catch (Exception ex)
                {
                    await Shell.Current.DisplayAlert("Error", "Error msg : " + ex.Message, "OK");
                }
                finally
                {
                    IsBusy = false;
                }
                }
        }
        [RelayCommand]
        async void Cancel()
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
