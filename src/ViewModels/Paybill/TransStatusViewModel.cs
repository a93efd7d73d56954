/*
 * Collects a paybill number, transaction id and account number and sends them to the paybill
 * service as a transaction status query. It then shows the service's message and returns to the
 * paybills page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels.Mpesa;

namespace FenroRo.ViewModels.Paybill
{
    public partial class TransStatusViewModel : BaseViewModel
    {
        [ObservableProperty]
        string _PaybillNo;
        [ObservableProperty]

        string _TransId;
        [ObservableProperty]
        string _AccNo; 
        private readonly IPaybillService _paybillService;

        public TransStatusViewModel(IPaybillService paybillService)
        {
            _paybillService = paybillService;
        }

        [RelayCommand]
        async void TransStatus()
        {
            // All three fields are required; if any is blank, only an alert is shown and nothing
            // is sent.
            if (string.IsNullOrWhiteSpace(PaybillNo) || string.IsNullOrWhiteSpace(TransId) || string.IsNullOrWhiteSpace(AccNo))
            {
                await Shell.Current.DisplayAlert("Error", "Paybill Number, Transaction Id or Account Number cannot be empty", "OK");
            }
            else
            {
                TransactionStatusQueryDto data = new()
                {
                    Paybill = PaybillNo,
                    TransId = TransId,
                    AccNo = AccNo
                };
                try
                {
                    var response = await _paybillService.TransactionStatusQuery(data);
                    await Shell.Current.DisplayAlert("Sent", response.Message ?? "", "OK");
                    // Runs only when the query did not throw; on failure the page stays open with
                    // its inputs kept.
                    await Shell.Current.GoToAsync($"//PaybillsPage");
                }
                catch (Exception ex)
                {
                    await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
                }
            }

        }
    }
}
