/*
 * Backs a transaction detail screen that gets one transaction from Shell navigation and offers
 * retry, edit, peer-to-peer completion, reversal, forced reversal and going back. Each action
 * command checks IsBusy, asks for confirmation in a Shell alert, calls the transaction or SMS
 * service, and shows the returned Message or the exception text. IsBusy is cleared in a finally
 * block, so a No answer or a failure also releases it. ForceReversal builds a changed copy and
 * hands it to the reversal command, which otherwise uses the bound DTO.
 */
using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using System.Text.Json;
using SharedModels;
using System;
using System.Security.Claims;

namespace FenroRo.ViewModels;

[QueryProperty(nameof(DetailedTransactionDto), nameof(DetailedTransactionDto))]
public partial class TxnDetailsViewModel : BaseViewModel
{
    [ObservableProperty]
    bool isRefreshing;

    /// <summary>
    /// Shell fills this from the navigation parameter keyed DetailedTransactionDto, as the
    /// QueryProperty attribute sets out, and the action commands read it.
    /// </summary>
    [ObservableProperty]
    DetailedTransactionDto detailedTransactionDto;

    private readonly ITransactionService _transactionService;
    private readonly ISmsService _smsService;

    public TxnDetailsViewModel( ITransactionService transactionService, ISmsService smsService)
    {
        _transactionService = transactionService;
        // The base-class role calls run only here, so they are not run again when a new DTO
        // arrives.
        IsP2pRole();
        IsAdminRole();
        _smsService = smsService;
    }

    [RelayCommand]
    async void RetryTxn()
    {
        // The retry path is taken only when ExtRef is blank and Status is Failed; every other
        // combination shows the message in the else branch.
        if (string.IsNullOrWhiteSpace(DetailedTransactionDto.ExtRef) && (DetailedTransactionDto.Status == SharedModels.TransStatus.Failed ))
        {
            // The busy check sits inside the retry branch, so the not-failed message below shows
            // even while another command is running.
            if (IsBusy)
                return;
            try
            {
                // Set before the prompt so a second tap during the dialog is ignored; answering No
                // returns through the finally block that clears it.
                IsBusy = true;
                var answer = await Shell.Current.DisplayAlert("Alert", $"Are you sure you want to retry the transaction? Click Yes to proceed or No to cancel", "Yes", "No");
                if (!answer) return;

                // The service receives the bound instance itself.
                var response = await _transactionService.RetryTxn(DetailedTransactionDto);
                await Shell.Current.DisplayAlert("Response",
                    $"{response.Message}",
                    "OK");
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error",
               $"Error msg: {ex.Message}",
               "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }
        else
        {
            await Shell.Current.DisplayAlert("Response",
                $"Transaction is not in a failed stated",
                "OK");
        }
    }


    [RelayCommand]
    async void EditTxn()
    {

        // Unlike RetryTxn, the busy check comes before the state check, so a busy view shows no
        // message at all.
        if (IsBusy)
            return;
        try
        {
            // Editing is allowed only when ExtRef is present and Status is Failed together.
            if (string.IsNullOrWhiteSpace(DetailedTransactionDto.ExtRef) || (DetailedTransactionDto.Status != SharedModels.TransStatus.Failed))
            {
                await Shell.Current.DisplayAlert("Response",
               $"Transaction not in a failed state",
               "OK");
                return;
            }


            IsBusy = true;
            // The request copies the bound fields but always sets Status to Success, so a Failed
            // transaction with ExtRef present is sent with the same Id, ExtRef and logs and Status
            // Success.
            var model = new UpdateTransactionModelDto
            {
                Id = DetailedTransactionDto.Id,
                DestinationAccount = DetailedTransactionDto.DestinationAccount,
                ExtRef = DetailedTransactionDto.ExtRef,
                Status = SharedModels.TransStatus.Success,
                MsgLog = DetailedTransactionDto.MsgLog,
                OnErrorMsgLog = DetailedTransactionDto.OnErrorMsgLog,
                UpdateOn = DetailedTransactionDto.UpdateOn
            };

            // The prompt comes after the model is built, and answering No drops it without sending
            // anything.
            var answer = await Shell.Current.DisplayAlert("Alert", $"Editing may yeild undesired results. Do you want to proceed? Click Yes to proceed or No to cancel", "Yes", "No");
            if (!answer) return;
            var response = await _transactionService.EditTxn(model);
            await Shell.Current.DisplayAlert("Response",
                $"{response.Message}",
                "OK");

        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
           $"Error msg: {ex.Message}",
           "OK");

        }
        finally
        {
            IsBusy = false;
        }

    }


    [RelayCommand]
    async void CompleteP2P()
    {
        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            var answer = await Shell.Current.DisplayAlert("Alert",
                $"Are you sure you want to complete The p2p  {DetailedTransactionDto.DestinationName} {DetailedTransactionDto.TransactionId}  {DetailedTransactionDto.Amount}?",
                "Yes", "No");
            if (!answer) return;
            // No status or ExtRef check is made here; the SMS service gets only the TransactionId
            // of whatever transaction is bound.
            var response = await _smsService.CompleteP2P(DetailedTransactionDto.TransactionId);
            await Shell.Current.DisplayAlert("Response",
                $"{response.Message}",
                "OK");
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
           $"Error msg: {ex.Message}",
           "OK");

        }
        finally
        {
            IsBusy = false;
        }

    }

    [RelayCommand]
    async void GoToTransactionReversal(DetailedTransactionDto detailedTransactionDto)
    {
        if (IsBusy)
            return;
        try
        {
            // A null command parameter falls back to the bound DTO, while ForceReversal passes its
            // changed copy instead.
            detailedTransactionDto = detailedTransactionDto ?? DetailedTransactionDto;
            // IsBusy holds until the reversal ends, so a second tap is ignored meanwhile.
            IsBusy = true;
            var answer = await Shell.Current.DisplayAlert("Alert",
                $"Reversing a successful transaction may result in loss of funds." +
                $" Are you sure you want to reverse the {detailedTransactionDto.TransactionId} {detailedTransactionDto.DestinationName} {detailedTransactionDto.DestinationAccount} {detailedTransactionDto.Amount}? Click Yes to proceed or No to cancel",
                "Yes", "No");

            if (!answer) return;
            // The whole DTO goes to the service, so a forced copy arrives with Status Reversal and
            // an empty ExtRef.
            var response = await _transactionService.TransactionReversal(detailedTransactionDto);
            await Shell.Current.DisplayAlert("Response",
                    $"{response.Message}",
                    "OK");
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
           $"Error msg : {ex.Message}",
           "OK");

        }
        finally
        {
            IsBusy = false;
        }

    }


    [RelayCommand]
    async void ForceReversal()
    {
        if (IsBusy)
            return;

        // Status and ExtRef are set on a copy sent once the reversal prompt is confirmed; the bound
        // DTO stays as it is if staff answer No.
        var forced = JsonSerializer.Deserialize<DetailedTransactionDto>(JsonSerializer.Serialize(DetailedTransactionDto));
        forced.Status = TransStatus.Reversal;
        forced.ExtRef = "";
        // This call is not awaited, so ForceReversal returns at once; the busy check inside
        // GoToTransactionReversal still applies because IsBusy is not set here.
        GoToTransactionReversal(forced);


    }

    [RelayCommand]
    async void Cancel()
    {
        // Goes back one level in the Shell navigation stack, with no busy check.
        await Shell.Current.GoToAsync("..");
    }
}
