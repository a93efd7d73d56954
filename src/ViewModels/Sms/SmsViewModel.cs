/*
 * Drives a transaction sync page. It reads saved sync settings from Preferences, asks ISmsService
 * for transactions found in SMS messages, and refills MissedTransactions with them.
 * SetMpesaSyncData writes those settings (paybills, sync window, user Id) as JSON, and SysnSmes
 * reads them back, using the Airtel Money reader for P2P users and the M-Pesa reader otherwise.
 * P2pOn and P2pOff switch vendor mode through IVendorService and start or end a background loop
 * that reloads the list every 80 seconds during the day. Most commands share the IsBusy flag as a
 * guard and return early while it is set.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using Newtonsoft.Json;
using SharedModels;
using SharedModels.MobiApp;

namespace FenroRo.ViewModels.Sms;

public partial class SmsViewModel : BaseViewModel
{
    /// <summary>
    /// Sync window passed to the SMS readers. It is capped at 4 when saved, set to 1 by P2pOn and
    /// to 0 by P2pOff, and a value of 0 ends the auto-refresh loop.
    /// </summary>
    [ObservableProperty]
    private int timetoSync;

    [ObservableProperty]
    private string paybill2;

    [ObservableProperty]
    private string paybill;

    [ObservableProperty]
    private bool isRefreshing;

    /// <summary>
    /// The attribute also raises change notification for IsNotActivated, so bindings on the inverse
    /// update as well.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNotActivated))]
    private bool isActivated;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNotP2PVendorStatus))]
    private bool p2PVendorStatus;

    /// <summary>
    /// These inverse properties have no backing field and depend on the NotifyPropertyChangedFor
    /// attributes above to notify bindings.
    /// </summary>
    public bool IsNotActivated => !IsActivated;
    public bool IsNotP2PVendorStatus => !P2PVendorStatus;

    /// <summary>
    /// Get-only and cleared in place rather than replaced, so a bound list keeps the same
    /// collection instance.
    /// </summary>
    public ObservableCollection<DetailedTransactionDto> MissedTransactions { get; } = new();

    readonly ISmsService _smsService;
    readonly IVendorService _vendorService;
    readonly ITransactionService _transactionService;

    public SmsViewModel(ISmsService smsService, IVendorService vendorService, ITransactionService transactionService)
    {
        Title = "Syncd Transactions List";
        _smsService = smsService;
        _vendorService = vendorService;
        IsAdminRole();
        IsP2pRole();
        _transactionService = transactionService;
    }

    [RelayCommand]
    async void SysnSmes()
    {

        if (IsBusy)
            return;

        try
        {
            IsBusy = true;
            // The empty default means the settings were never saved. The method then warns and
            // returns, and finally still clears IsBusy.
            string mpesaSyncDtoString = Preferences.Get(nameof(MpesaSyncDto), "");
            if (string.IsNullOrWhiteSpace(mpesaSyncDtoString))
            {
                await Shell.Current.DisplayAlert("Warning", "Setting not done, Kindly use the fields above ", "OK");

                return;
            }
            // IsP2pRole runs again only for non-admins, so this call leaves an admin's IsP2p
            // choice from P2pOn or P2pOff alone.
            if (!IsAdmin)
            {
                IsP2pRole();
            }


            MpesaSyncDto mpesasyncdto = JsonConvert.DeserializeObject<MpesaSyncDto>(mpesaSyncDtoString);
            this.IsActivated = mpesasyncdto.IsActivated;
            this.Paybill = mpesasyncdto.Paybill;
            this.Paybill2 = mpesasyncdto.Paybill2;
            // A window already set on the page, such as 1 from P2pOn, wins over the saved one;
            // only 0 falls back to the stored value.
            if (this.TimetoSync == 0)
            {
                this.TimetoSync = mpesasyncdto.TimetoSync;

            }

            List<DetailedTransactionDto> SmesMpesaList;
            // P2P mode reads Airtel Money messages by user. Otherwise M-Pesa messages are read for
            // the first paybill only, and Paybill2 is not passed.
            if (IsP2p)
            {
                SmesMpesaList = await _smsService.ReadAirtelMoneySmes(mpesasyncdto.UserId, this.TimetoSync);

            }
            else
            {
                SmesMpesaList = await _smsService.ReadMpesaSmes(this.Paybill, mpesasyncdto.UserId, this.TimetoSync);
            }

            // The list is cleared only after the read succeeds, so a failed read leaves the
            // previous list on screen.
            MissedTransactions.Clear();
            foreach (DetailedTransactionDto detailedTransactionDto in SmesMpesaList)
            {

                MissedTransactions.Add(detailedTransactionDto);
            }




        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
        }
        finally
        {
            IsBusy = false;
            // This method never sets IsRefreshing, so clearing it here ends a refresh state that
            // was set elsewhere.
            IsRefreshing = false;
        }

    }

    /// <summary>
    /// Saves the entered paybills and sync window as the settings, then reloads the list. The
    /// finally block runs the reload even when saving threw, once the error is shown.
    /// </summary>
    [RelayCommand]
    async void SetMpesaSyncData()
    {
        if (IsBusy)
            return;

        try
        {

            // Token details are stored as JSON under TokensDetails, and the access token is used
            // to look up the user Id that gets saved with the settings.
            string tokenDetailsString = Preferences.Get("TokensDetails", "");
            ResponseTokenDto tokensDetailsDto = JsonConvert.DeserializeObject<ResponseTokenDto>(tokenDetailsString);
            var UserId = await _smsService.GetUserId(tokensDetailsDto.AccessToken);


            if (Preferences.ContainsKey(nameof(MpesaSyncDto)))
            {
                Preferences.Remove(nameof(MpesaSyncDto));

            }
            // Caps the window: a value of 7 is saved as 4, while negative values pass through
            // unchanged.
            if (this.TimetoSync > 4)
            {
                this.TimetoSync = 4;
            }

            MpesaSyncDto mpesasyncdto = new()
            {
                Paybill = this.Paybill,
                Paybill2 = this.Paybill2,
                TimetoSync = this.TimetoSync,
                UserId = UserId,
                IsActivated = true
            };
            // Stored under the key "MpesaSyncDto", which nameof gives, the same key SysnSmes reads
            // back.
            Preferences.Set(nameof(MpesaSyncDto), JsonConvert.SerializeObject(mpesasyncdto));
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
        }
        finally
        {
            // Cleared before the reload, which holds IsBusy itself until it ends.
            IsBusy = false;
            this.SysnSmes();
        }
    }

    [RelayCommand]
    async Task GetTxnDetailsAsync(DetailedTransactionDto detailedTransactionDto)
    {
        // A null row, such as an empty selection, does nothing.
        if (detailedTransactionDto is null)
            return;
        if (IsBusy)
            return;


        try
        {

            // Keyed by the type name "DetailedTransactionDto", which the target page must use as
            // its query parameter name.
            var navigationParameter = new Dictionary<string, object>
            {
                [nameof(DetailedTransactionDto)] = detailedTransactionDto

            };


            // Navigation failures are caught and shown by the alert below instead of escaping the
            // command.
            await Shell.Current.GoToAsync($"TxnDetailsPage", true, navigationParameter);

        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
        }


    }

    /// <summary>
    /// Reloads with an empty user Id rather than the saved one, and skips a pass whenever another
    /// command holds IsBusy.
    /// </summary>
    async void AutoRefreshP2p()
    {
        if (IsNotP2p)
        {

            return;
        }

        // The condition is checked only after each wait. Hour 23 still qualifies, so the loop runs
        // until midnight, and once it exits only a new P2pOn call starts it again.
        while (DateTime.Now.Hour >= 6
                    && DateTime.Now.Hour <= 23
                    && this.TimetoSync != 0)
        {
            // Waits 80 000 ms, or 80 seconds, between reloads.
            await Task.Delay(1000 * 80);
            if (IsNotBusy)
            {
                IsBusy = true;
                List<DetailedTransactionDto> SmesMpesaList = await _smsService.ReadAirtelMoneySmes("", this.TimetoSync);
                MissedTransactions.Clear();
                foreach (DetailedTransactionDto detailedTransactionDto in SmesMpesaList)
                {
                    MissedTransactions.Add(detailedTransactionDto);
                }
                IsBusy = false;
            }

        }


    }

    /// <summary>
    /// For P2P users this turns vendor mode on at the backend, sets a one-unit sync window and starts
    /// the auto-refresh; for a non-P2P admin it only sets IsP2p locally.
    /// </summary>
    [RelayCommand]
    async Task P2pOn()
    {
        if (IsP2p)
        {
            // Set before the call so the UI changes at once. GetVendorDetails then overwrites it
            // with the backend's answer, or leaves it as is if the call fails.
            P2PVendorStatus = true;
            // GetVendorDetails returns early while IsBusy is set, which skips the backend call,
            // yet the window and loop below still start.
            await GetVendorDetails(true);
            this.TimetoSync = 1;
            // Not awaited: the async void loop keeps running in the background after this command
            // returns.
            AutoRefreshP2p();
        }
        else
        {
            if (IsAdmin)
            {
                IsP2p = true;
            }
        }
    }
    [RelayCommand]
    async Task P2pOff()
    {
        if (IsP2p)
        {
            P2PVendorStatus = false;
            await GetVendorDetails(false);
            // Zero ends the auto-refresh loop at its next check and makes the next sync fall back
            // to the saved window.
            this.TimetoSync = 0;
        }
        else
        {
            if (IsAdmin)
            {
                IsP2p = false;
            }
        }
    }

    async Task GetVendorDetails(bool status)
    {
        if (IsBusy)
            return;

        try
        {

            // P2PVendorStatus takes the status the backend reports, for the user name held in
            // App.TokensDetails.
            P2PVendorStatus = await _vendorService.TurnP2pOnOff(App.TokensDetails.UserName, status);

        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    async void SortP2p(DetailedTransactionDto DetailedTransactionDto)
    {

        if (IsBusy)
            return;

        try
        {
            IsBusy = true;
            // Replace swaps every "D" for "P", so "D12D" becomes "P12P". The model is built before
            // the prompt, so a null ExtRef throws here and reaches the catch without any prompt.
            UpdateTransactionModelDto model = new() 
            {
                  Id = DetailedTransactionDto.Id,
                  DestinationAccount= DetailedTransactionDto.DestinationAccount,
                  ExtRef=DetailedTransactionDto.ExtRef.Replace("D","P"),
                  Status=TransStatus.Assigned,
                 MsgLog= DetailedTransactionDto.MsgLog,
                 OnErrorMsgLog=DetailedTransactionDto.OnErrorMsgLog,
                 UpdateOn=DetailedTransactionDto.UpdateOn

            };
            var action = await Shell.Current.DisplayAlert("Alert", $"Editing may yeild undesired results." +
                $" Do you want to proceed to edit {DetailedTransactionDto.TransactionId}" +
                $"  {DetailedTransactionDto.DestinationName}  {DetailedTransactionDto.DestinationAccount}" +
                $"  {DetailedTransactionDto.Amount}? Click Yes to proceed or No to cancel", "Yes", "No");
            // Returning from inside try still runs finally, so IsBusy is cleared when the user
            // answers No.
            if (!action) return;
           
            var response = await _transactionService.EditTxn(model);
            await Shell.Current.DisplayAlert("Response", response.Message ?? "", "OK");
        }

        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error", $"Error msg: {ex.Message}", "OK");
        }
        finally
        {
            IsBusy = false;
        }
    }




}
