/*
 * Lists paybills from the paybill service in a bound collection and reloads it on construction and
 * on command. It also navigates to a paybill's details page with the selected item, or to the
 * transaction status query page. Loads run on the UI thread behind the busy flag, which also
 * blocks opening details while a load is in progress.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace FenroRo.ViewModels.Paybill
{
    public partial class PaybillsViewModel : BaseViewModel
    {
        [ObservableProperty]
        bool isRefreshing;
        private readonly IPaybillService _paybillService;

        /// <summary>
        /// The same instance for the view model's lifetime; each load clears and refills it.
        /// </summary>
        public ObservableCollection<SharedModels.DatailedPaybillDto> Paybills { get; } = new();
        public PaybillsViewModel(IPaybillService paybillService)
        {
            _paybillService = paybillService;
            Title = "Paybills";
            GetPaybills();
        }

        [RelayCommand]
        void GetPaybills()
        {
            // Runs on the UI thread, where the bound list is changed; the constructor does not wait
            // for the load.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // A second request while a load runs returns at once.
                if (IsBusy)
                    return;
                try
                {
                    IsBusy = true;
                    // The result is iterated with no null check, so a null result throws inside
                    // the try and ends in the error alert.
                    var data = await _paybillService.Paybills();
                    if (Paybills.Count != 0)
                    {
                        Paybills.Clear();
                    }
                    foreach (var res in data)
                    {
                        Paybills.Add(res);
                    }
                }
                catch (Exception ex)
                {
                    await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
                }
                finally
                {
                    IsBusy = false;
                    // Cleared in finally, so a bound refresh indicator stops even after an error.
                    IsRefreshing = false;
                }
            });

        }

        [RelayCommand]
        async Task GoToPaybillDetails(SharedModels.DatailedPaybillDto datailedPaybillDto)
        {
            if (datailedPaybillDto is null)
                return;
            if (IsBusy)
                return;
            try
            {
                // "DetailedPaybillDto" is the name the receiving view model has to read the item
                // under.
                await Shell.Current.GoToAsync("DetailsPaybillPage", true, new Dictionary<string, object>
                {
                    ["DetailedPaybillDto"] = datailedPaybillDto
                });
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
            }
        }

        [RelayCommand]
        async Task GotoTransSatusPage()
        {
            // A relative route, so the status page is pushed on top of the list.
            await Shell.Current.GoToAsync("TransStatuspage");
        }
    }
}
