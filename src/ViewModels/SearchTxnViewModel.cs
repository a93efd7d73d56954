/*
 * Loads and lists the transactions that match a SearchParam received through Shell navigation, and
 * opens a detail page for a selected one. Setting SearchParam triggers SearchTxn, which calls the
 * injected ITransactionService on the main thread and replaces the contents of SearchedTxns.
 * IsRefreshing is cleared whenever a search finishes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace FenroRo.ViewModels
{
    [QueryProperty(nameof(SearchParam), nameof(SearchParam))]
    public partial class SearchTxnViewModel : BaseViewModel
    {
        /// <summary>
        /// The list keeps one instance for its whole life; results are swapped in with Clear and
        /// Add, so bound views see collection changes rather than a new reference.
        /// </summary>
        public ObservableCollection<DetailedTransactionDto> SearchedTxns { get; } = new ();
        [ObservableProperty]
        bool isRefreshing;

        [ObservableProperty]
        SearchParam searchParam;

        private readonly ITransactionService _transactionService;


        public SearchTxnViewModel(ITransactionService transactionService)
        {
            _transactionService = transactionService;
        }

        // The first search runs once Shell has applied the SearchParam query property.
        partial void OnSearchParamChanged(SearchParam value) => SearchTxn();


        [RelayCommand]
        void SearchTxn()
        {
            // The search runs on the UI thread, where the collection changes and the alert belong.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // A search requested while another is running is dropped; the running call's
                // finally still clears IsRefreshing.
                if (IsBusy) return;

                try
                {
                    IsBusy = true;

                    var SearchListTxns = await _transactionService.Search(SearchParam);


                    // Old results are cleared only after the service returns, so a failed search
                    // leaves the previous list on screen.
                    if (SearchedTxns.Count != 0) SearchedTxns.Clear();
                    foreach (var SearchedTxn in SearchListTxns) SearchedTxns.Add(SearchedTxn);
                }
                catch (Exception ex)
                {
                    await Shell.Current.DisplayAlert("Error", "Error msg : " + ex.Message, "OK");
                }
                finally
                {
                    IsBusy = false;
                    IsRefreshing = false;
                }
            });
        }


        [RelayCommand]
        async Task SearchTxnDetails(DetailedTransactionDto detailedTransactionDto)
        {
            if (detailedTransactionDto == null) return;

            // The row is passed as a navigation parameter keyed by the type name, so the receiving
            // page must read it under the key "DetailedTransactionDto".
            await Shell.Current.GoToAsync("TxnDetailsPage", true, new Dictionary<string, object>
            {
                {nameof(DetailedTransactionDto), detailedTransactionDto }
            });
        }
    }
}
