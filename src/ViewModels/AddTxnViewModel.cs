/*
 * Backs a form that submits one transaction. The bound text fields feed CreateTxn, which builds a
 * TransactionRequestDto, asks the user to confirm, sends it through the injected
 * ITransactionService and shows the reply. Cancel navigates back one Shell level.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;
using System;

namespace FenroRo.ViewModels
{
    public partial class AddTxnViewModel : BaseViewModel
    {
        private readonly ITransactionService _transactionService;

        [ObservableProperty]
        string paybillno;

        [ObservableProperty]
        string accountNo;

        [ObservableProperty]
        string amnt;

        public AddTxnViewModel(ITransactionService transactionService)
        {
        _transactionService = transactionService;
        }

        [RelayCommand]
        async void CreateTxn()
        {
            // Nothing happens when the account or the amount is blank; Paybillno is passed through
            // without any check.
            if (!String.IsNullOrWhiteSpace(AccountNo) && !String.IsNullOrWhiteSpace( Amnt)){
                 
                if (IsBusy) return;
                
                try
                {
                    // IsBusy stays set while the confirmation dialog is open, so another tap is
                    // ignored; finally clears it even when the user answers No.
                    IsBusy = true;

                    // Convert.ToDecimal uses the current culture, so text such as "12x" throws
                    // FormatException, and the catch below shows it as an error alert.
                    var model = new TransactionRequestDto
                    {
                        Mpaybillno = Paybillno,
                        Amount = Convert.ToDecimal(Amnt),
                        AccountNumber = AccountNo
                    };

                    bool result = await Shell.Current.DisplayAlert("Alert", "Do you want to transact " + Amnt + "  to " + AccountNo, "Yes", "No");

                    if (!result) return;

                    var response = await _transactionService.AddTxn(model);
                    await Shell.Current.DisplayAlert("Response", response.Message ?? "", "OK");
                    // Navigation happens only on success, after the user has dismissed the
                    // response alert.
                    if (response.IsSuccess) await Shell.Current.GoToAsync("//TransactionsPage");
                }
                catch (Exception ex)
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
