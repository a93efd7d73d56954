/*
 * Drives a transaction list screen. On construction it loads the latest announcement and a first
 * page of 50 transactions, and when the user applies filters it reloads the list with up to 20000
 * rows. Filter choices are bound selections whose Name strings come from enum names, which
 * EnumList puts into the pick lists. Filter parses those names back into enum values on a
 * RequestParams object and sends it to the transaction service. GetTxnsList and Filter share the
 * IsBusy flag, so neither starts while the other runs, and both replace the contents of
 * Transactions rather than appending. Row commands navigate through Shell, passing the selected
 * row as a named parameter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using valbenor.Services;
using SharedModels;
using SharedModels.Announcements;

using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;

namespace FenroRo.ViewModels
{
    public partial class TransactionsViewModel : BaseViewModel
    {

        #region Private variables ...
        /// <summary>
        /// Both services arrive through the constructor and are never reassigned. The transaction
        /// service is also handed to TxnDetailsViewModel for force reversal.
        /// </summary>
        private readonly ITransactionService _transactionService;
        private readonly IAnnouncementService _announcementService;

        #endregion

        #region Observable properties ...

        /// <summary>
        /// Shows the announcement banner only while a latest announcement exists, and is set again
        /// on each GetTxnsList run.
        /// </summary>
        [ObservableProperty]
        bool isAnnouncement;

        [ObservableProperty]
        string announcement;

        /// <summary>
        /// Set back to false at the end of every load or filter, whether it succeeds or fails.
        /// </summary>
        [ObservableProperty]
        bool isRefreshing;

        /// <summary>
        /// Whether the filter panel is open; OpenFilters flips it and keeps OpenFilersBtnName in
        /// step.
        /// </summary>
        [ObservableProperty]
        bool _IsVisible;

        [ObservableProperty]
        string _OpenFilersBtnName;

        /// <summary>
        /// The selection fields hold items from the pick lists, and null means Filter leaves that
        /// filter off the request.
        /// </summary>
        [ObservableProperty]
        TransactionTypeList _SelectedTransType;

        [ObservableProperty]
        ServiceList _SelectedService;

        [ObservableProperty]
        ProviderList _SelectedProvider;

        [ObservableProperty]
        TransStatusTypeList _SelectedTransStatus;

        [ObservableProperty]
        SearchByList _SelectedSearchBy;


        /// <summary>
        /// Sent in only one request field, chosen by SelectedSearchBy, and ignored when no
        /// search-by option is selected.
        /// </summary>
        [ObservableProperty]
        string _SearchText;

        /// <summary>
        /// The date pickers give the day and the time pickers give the time of day; Filter adds the
        /// two to form each bound.
        /// </summary>
        [ObservableProperty]
        DateTime selectedDateFrom;

        [ObservableProperty]
        DateTime selectedDateTo;

        /// <summary>
        /// The picker range runs from six months before today up to the last millisecond of today.
        /// </summary>
        [ObservableProperty]
        DateTime _MinDate;

        [ObservableProperty]
        DateTime _MaxDate;

        [ObservableProperty]
        TimeSpan _SelectedTimeFrom;

        [ObservableProperty]
        TimeSpan _SelectedTimeTo;

        #endregion

        #region Collections ...

        public ObservableCollection<TransactionTypeList> TransactionTypes { get; }
        public ObservableCollection<ServiceList> ServiceLists { get; }
        public ObservableCollection<ProviderList> ProviderLists { get; }
        public ObservableCollection<TransStatusTypeList> TransStatusTypeLists { get; }
        public ObservableCollection<GroupByList> GroupByLists { get; }
        public ObservableCollection<SearchByList> SearchByLists { get; }
        public ObservableCollection<DetailedTransactionDto> Transactions { get; }

        #endregion

        #region Constructor ...
        public TransactionsViewModel(ITransactionService transactionService, IAnnouncementService announcementService)
        {
            #region Date and time ...
            _OpenFilersBtnName = "Open Filters";

            _MinDate = DateTime.Today.AddMonths(-6);

            // Tomorrow's midnight minus one millisecond is today at 23:59:59.999, so the whole of
            // today stays selectable.
            DateTime NextMidnight = DateTime.Today;
            NextMidnight = NextMidnight.AddDays(1);
            _MaxDate = NextMidnight.AddMilliseconds(-1);
            // The default window is the last 30 days plus today.
            selectedDateFrom = DateTime.Today.AddDays(-30);
            selectedDateTo = DateTime.Today;

            // Today's TimeOfDay is zero, so the start time is midnight; the end time, built the
            // same way as MaxDate, is 23:59:59.999.
            _SelectedTimeFrom = DateTime.Today.TimeOfDay;
            DateTime EndOfDay = DateTime.Today;
            EndOfDay = EndOfDay.AddDays(1);
            EndOfDay = EndOfDay.AddMilliseconds(-1);
            _SelectedTimeTo = EndOfDay.TimeOfDay;
            #endregion
            // The collections must exist before the first load, because GetTxnsList and EnumList
            // fill them.
            TransactionTypes = new ObservableCollection<TransactionTypeList>();
            ServiceLists = new ObservableCollection<ServiceList>();
            ProviderLists = new ObservableCollection<ProviderList>();
            TransStatusTypeLists = new ObservableCollection<TransStatusTypeList>();
            GroupByLists = new ObservableCollection<GroupByList>();
            SearchByLists = new ObservableCollection<SearchByList>();
            Transactions = new ObservableCollection<DetailedTransactionDto>();
            Title = "Transaction List";
            _transactionService = transactionService;
            _announcementService = announcementService;
            // Started without awaiting, so the constructor returns before the announcement and
            // transactions arrive; GetTxnsList reports its own errors.
            GetTxnsList();
        }
        #endregion

        #region Commands & Methods ...


        /// <summary>
        /// Reads no filter values and always requests the first 50 rows with an otherwise default
        /// RequestParams.
        /// </summary>
        [RelayCommand]
        async void GetTxnsList()
        {

            // If a load or filter is already running this is a no-op, so overlapping refreshes do
            // not interleave their Clear and Add calls.
            if (IsBusy)
                return;

            try
            {
                // These are called before IsBusy is set, so they run on every attempt that passes
                // the guard.
                IsAdminRole();
                IsP2pRole();

                IsBusy = true;
                // Fills the pick lists only if they are still empty.
                EnumList();
                RequestParams requestParams = new()
                {
                    PageSize = 50
                };


                AnnouncementDto announcementDto = await _announcementService.GetLatestAnnouncementAsync();

                // With no announcement the flag hides the banner, while the previous Announcement
                // text stays in place.
                if (announcementDto is not null)
                {
                    IsAnnouncement = true;
                    Announcement = announcementDto.Content;
                }
                else
                    IsAnnouncement = false;

                List<DetailedTransactionDto> detailedTransactionDtos = await _transactionService.GetAllTxn(requestParams);

                // Old rows are cleared only after the service call returns, so a failed call
                // leaves the previous list on screen.
                if (Transactions.Count != 0)
                {
                    Transactions.Clear();
                }

                foreach (var detailedTransactionDto in detailedTransactionDtos)
                {
                    Transactions.Add(detailedTransactionDto);
                }
            }
            catch (Exception ex)
            {
                // A failure from either service ends in a single alert showing the exception
                // message.
                await Shell.Current.DisplayAlert("Error", "Error msg : " + ex.Message, "OK");
            }
            finally
            {
                // Runs on success and on failure, so the busy guard and the refresh indicator are
                // not left set after an exception.
                IsBusy = false;
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Builds the request from every non-null selection and the date-time bounds, then replaces
        /// Transactions with the result.
        /// </summary>
        [RelayCommand]
        private async Task Filter()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                EnumList();
                // A page size of 20000 lets a filtered query return far more than the 50 rows of
                // the default load.
                RequestParams requestParams = new()
                {
                    PageSize = 20000

                };
                // A default DateTime has the date DateTime.MinValue, and in that case no lower
                // bound is sent.
                if (SelectedDateFrom.Date != DateTime.MinValue)
                {
                    DateTime dateTimeFrom = SelectedDateFrom.Add(SelectedTimeFrom);

                    // Formatting to whole seconds and parsing back trims the milliseconds and
                    // leaves Kind unspecified; a start at midnight comes through unchanged.
                    string StartDateTime_Str = dateTimeFrom.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                    requestParams.DateFrom = DateTime.ParseExact(StartDateTime_Str, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                }

                if (SelectedDateTo.Date != DateTime.MinValue)
                {
                    DateTime dateTimeTo = SelectedDateTo.Add(SelectedTimeTo);

                    // With the default end time, today plus 23:59:59.999 is sent as today at
                    // 23:59:59, so rows in the last fraction of a second fall outside the bound.
                    string DateEnd_Str = dateTimeTo.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                    requestParams.DateTo = DateTime.ParseExact(DateEnd_Str, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                }

                if (SelectedSearchBy is not null)
                {
                    SearchBy searchBy;
                    Enum.TryParse<SearchBy>(SelectedSearchBy.Name, true, out searchBy);
                    // The parse result is not checked, and the option name decides which single
                    // request field gets SearchText. Both paybill options write to the same
                    // Paybill field, so the request does not carry which one was chosen.
                    if (searchBy == SearchBy.Reference)
                        requestParams.Name = SearchText;
                    else if (searchBy == SearchBy.Ref)
                        requestParams.Ref = SearchText;
                    else if (searchBy == SearchBy.AccountNo)
                        requestParams.AccountNo = SearchText;
                    else if (searchBy == SearchBy.MTN_Paybill)
                        requestParams.Paybill = SearchText;
                    else if (searchBy == SearchBy.Vodafone_Paybill)
                        requestParams.Paybill = SearchText;

                }

                if (SelectedTransType is not null)
                {
                    TransactionType transactionType;
                    // The names come from Enum.GetNames in EnumList, so they normally parse back. A
                    // failed parse would send the enum's default value as a filter.
                    Enum.TryParse<TransactionType>(SelectedTransType.Name, true, out transactionType);
                    requestParams.TransactionType = transactionType;
                }

                if (SelectedService is not null)
                {
                    Service service;
                    // Service, provider and status use the same name-to-enum parsing as the
                    // transaction type.
                    Enum.TryParse<Service>(SelectedService.Name, true, out service);
                    requestParams.Service = service;
                }

                if (SelectedProvider is not null)
                {
                    Provider provider;
                    Enum.TryParse<Provider>(SelectedProvider.Name, true, out provider);
                    requestParams.Provider = provider;
                }

                if (SelectedTransStatus is not null)
                {
                    TransStatus transStatus;
                    Enum.TryParse<TransStatus>(SelectedTransStatus.Name, true, out transStatus);
                    requestParams.Status = transStatus;
                }


                List<DetailedTransactionDto> detailedTransactionDtos = await _transactionService.GetAllTxn(requestParams);

                // As in GetTxnsList, the list is replaced only after a successful call.
                if (Transactions.Count != 0)
                {
                    Transactions.Clear();
                }

                foreach (var detailedTransactionDto in detailedTransactionDtos)
                {
                    Transactions.Add(detailedTransactionDto);
                }
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error", "Error msg : " + ex.Message, "OK");
            }
            finally
            {
                IsBusy = false;
                IsRefreshing = false;
                // Called here after the reload, whereas GetTxnsList calls it before.
                IsAdminRole();
            }
        }

        /// <summary>
        /// Accepts either a day-first 24-hour string or a month-first 12-hour string with AM/PM.
        /// The AM/PM marker decides which format can match, and any other shape throws
        /// FormatException.
        /// </summary>
        private DateTime FormatDate(string dateString)
        {
            return DateTime.ParseExact(dateString, new string[] { "dd/MM/yyyy HH:mm:ss", "MM/dd/yyyy hh:mm:ss tt" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }
        [RelayCommand]
        private async Task OpenFilters()
        {
            // The label always names the action the next tap will take.
            if (IsVisible)
            {
                IsVisible = false;
                OpenFilersBtnName = "Open Filters";
            }
            else
            {
                IsVisible = true;
                OpenFilersBtnName = "Close Filters";
            }
        }

        [RelayCommand]
        private async Task FilterReset()
        {
            // Clearing every selection means Filter would send no type, service, provider, status
            // or search field.
            SelectedService = null;
            SelectedTransType = null;
            SelectedProvider = null;
            SelectedTransStatus = null;
            SelectedSearchBy = null;

            // EnumList adds nothing here unless a list is still empty.
            EnumList();
            // Restores the same default dates and times the constructor sets.
            SelectedDateFrom = DateTime.Today.AddDays(-30);
            SelectedDateTo = DateTime.Today;

            SelectedTimeFrom = DateTime.Today.TimeOfDay;
            DateTime EndOfDay = DateTime.Today;
            EndOfDay = EndOfDay.AddDays(1);
            EndOfDay = EndOfDay.AddMilliseconds(-1);
            SelectedTimeTo = EndOfDay.TimeOfDay;

            // Only the inputs are reset; Transactions keeps its current rows until the next load
            // or filter.
            SearchText = "";

        }

        [RelayCommand]
        private async Task GetTxnDetailsAsync(DetailedTransactionDto detailedTransactionDto)
        {
            if (detailedTransactionDto == null)
                return;

            // Navigation reads IsBusy but does not set it, so a tap is ignored while a load runs.
            if (IsBusy)
                return;

            try
            {
                // The row is passed under the key "DetailedTransactionDto", and the details page
                // must read that same key to receive it.
                await Shell.Current.GoToAsync(nameof(Views.TxnDetailsPage), true, new Dictionary<string, object>
                {
                    {nameof(DetailedTransactionDto),detailedTransactionDto }
                });
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error", "Error msg : " + ex.Message, "OK");
            }
        }


        /// <summary>
        /// A double tap on a row force-reverses it through the details page's own command, after
        /// the same confirmation.
        /// </summary>
        [RelayCommand]
        void ForceReversal(DetailedTransactionDto detailedTransactionDto) =>
            new TxnDetailsViewModel(_transactionService, null) { DetailedTransactionDto = detailedTransactionDto }.ForceReversalCommand.Execute(null);

        [RelayCommand]
        private async Task SearchTxn(DetailedTransactionDto detailedTransactionDto)
        {
            if (detailedTransactionDto == null)
                return;

            // Only the row's MName and MNumber are carried to the search page, under the key
            // "SearchParam".
            SearchParam searchParam = new()
            {
                MName = detailedTransactionDto.MName,
                MNumber = detailedTransactionDto.MNumber
            };

            await Shell.Current.GoToAsync(nameof(Views.SearchTxnPage), true, new Dictionary<string, object>
                {
                    {nameof(SearchParam),searchParam }
                });
        }

        /// <summary>
        /// Each list is filled only while it is empty, so the repeated calls from loading,
        /// filtering and resetting add each enum name once, in the order Enum.GetNames returns.
        /// </summary>
        private async void EnumList()
        {
            if (TransactionTypes.Count == 0)
            {
                string[] names = Enum.GetNames(typeof(TransactionType));
                foreach (string name in names)
                {
                    // Only Name is set, and this is the text Filter later parses back with a
                    // case-insensitive Enum.TryParse.
                    TransactionTypeList transactionTypeList = new()
                    {
                        Name = name
                    };
                    TransactionTypes.Add(transactionTypeList);
                }
            }

            if (ServiceLists.Count == 0)
            {
                string[] names = Enum.GetNames(typeof(Service));
                foreach (string name in names)
                {
                    ServiceList serviceList = new()
                    {
                        Name = name
                    };
                    ServiceLists.Add(serviceList);
                }
            }
            if (ProviderLists.Count == 0)
            {
                string[] names = Enum.GetNames(typeof(Provider));
                foreach (string name in names)
                {
                    ProviderList providerList = new()
                    {
                        Name = name
                    };
                    ProviderLists.Add(providerList);
                }
            }
            if (TransStatusTypeLists.Count == 0)
            {
                string[] names = Enum.GetNames(typeof(TransStatus));
                foreach (string name in names)
                {
                    TransStatusTypeList transStatusTypeList = new()
                    {
                        Name = name
                    };
                    TransStatusTypeLists.Add(transStatusTypeList);
                }
            }
            if (GroupByLists.Count == 0)
            {
                string[] names = Enum.GetNames(typeof(GroupBy));
                foreach (string name in names)
                {
                    GroupByList groupByList = new()
                    {
                        Name = name
                    };
                    GroupByLists.Add(groupByList);
                }
            }
            if (SearchByLists.Count == 0)
            {
                string[] names = Enum.GetNames(typeof(SearchBy));
                foreach (string name in names)
                {
                    SearchByList searchByList = new()
                    {
                        Name = name
                    };
                    SearchByLists.Add(searchByList);
                }
            }
        }
        #endregion
    }
}
