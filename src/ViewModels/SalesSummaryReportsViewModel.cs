/*
 * Backs a sales summary report screen: it loads report rows from IReportService into ReportDtos,
 * fills picker lists from enum names, and turns the picked filters into a RequestParams for a
 * filtered reload. The constructor queues an unfiltered load, while Filter sends the date-time
 * range, search text and selected enum values with a page size of 1000. Both loads call
 * IsAdminRole first, then read IsAdmin, copy Profit into Comm for admins, and share IsBusy so an
 * overlapping call returns early. OpenFilters and FilterReset only change bound state, and a reset
 * takes effect on the next Filter.
 */
using System.Collections.ObjectModel;
using FenroRo.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using SharedModels;
using System.Globalization;
using SharedModels.ReportModel;

namespace FenroRo.ViewModels
{
    public partial class SalesSummaryReportsViewModel : BaseViewModel
    {      
        /// <summary>
        /// Picker sources, one entry per enum name, filled once by EnumList. ReportDtos keeps its
        /// previous rows if a load throws before the service result arrives.
        /// </summary>
        public ObservableCollection<TransactionTypeList> TransactionTypes { get; }
        public ObservableCollection<ServiceList> ServiceLists { get; }
        public ObservableCollection<ProviderList> ProviderLists { get; }
        public ObservableCollection<TransStatusTypeList> TransStatusTypeLists { get; }
        public ObservableCollection<GroupByList> GroupByLists { get; }
        public ObservableCollection<SearchByList> SearchByLists { get; }
        public ObservableCollection<ReportDto> ReportDtos { get; }

        /// <summary>
        /// [ObservableProperty] turns each field into a generated property with change
        /// notification, named without the underscore or lower-case first letter. For example,
        /// _SelectedTransType becomes SelectedTransType and isRefreshing becomes IsRefreshing, and
        /// the methods below use those properties.
        /// </summary>
        [ObservableProperty]
        bool isRefreshing;
        [ObservableProperty]
        bool _IsVisible;
        [ObservableProperty]
        string _OpenFilersBtnName;
        [ObservableProperty]
        bool _IsNotAdmin;

        [ObservableProperty]
        TransactionTypeList _SelectedTransType;
        [ObservableProperty]
        ServiceList _SelectedService;
        [ObservableProperty]
        ProviderList _SelectedProvider;
        [ObservableProperty]
        TransStatusTypeList _SelectedTransStatus;
        [ObservableProperty]
        GroupByList _SelectedGroupBy;
        [ObservableProperty]
        string _SearchText;

        /// <summary>
        /// Starts at the last 90 days, but the constructor's load sends no dates, so this range
        /// only matters once Filter runs. FilterReset later narrows it to 30 days.
        /// </summary>
        [ObservableProperty]
        DateTime _SelectedDateFrom = DateTime.Today.AddDays(-90);
        [ObservableProperty]
        DateTime _SelectedDateTo = DateTime.Today;
        [ObservableProperty]
        DateTime _MinDate = DateTime.Today.AddMonths(-6); // 6 months ago
        [ObservableProperty]
        DateTime _MaxDate = DateTime.Today.AddDays(1).AddMilliseconds(-1); // End of today

        [ObservableProperty]
        TimeSpan _SelectedTimeFrom;
        /// <summary>
        /// Starts at 23:59:59.999, so a range ending on SelectedDateTo covers that whole day.
        /// Filter's format round trip then drops the .999.
        /// </summary>
        [ObservableProperty]
        TimeSpan _SelectedTimeTo = DateTime.Today.AddDays(1).AddMilliseconds(-1).TimeOfDay;

        private readonly IReportService _reportService;

      
        public SalesSummaryReportsViewModel(IReportService reportService)
        {
            // Set on the field directly, before any binding exists. The label matches IsVisible
            // starting as false.
            _OpenFilersBtnName = "Open Filters";
            TransactionTypes = new ObservableCollection<TransactionTypeList>();
            ServiceLists = new ObservableCollection<ServiceList>();
            ProviderLists = new ObservableCollection<ProviderList>();
            TransStatusTypeLists = new ObservableCollection<TransStatusTypeList>();
            GroupByLists = new ObservableCollection<GroupByList>();
            SearchByLists = new ObservableCollection<SearchByList>();
            ReportDtos = new ObservableCollection<ReportDto>();
            Title = "Sales Summary";
            _reportService = reportService;
            // Queues the first load on the UI thread and returns at once, so the view model is
            // built before any rows arrive.
            GetSalesReport();
        }

        [RelayCommand]
        void GetSalesReport()
        {
            // The whole load runs on the UI thread, so ReportDtos and the bound flags are changed
            // there; the method returns before any data arrives and the command never sees a
            // failure.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                IsAdminRole();
                // IsBusy is read and set on the UI thread, so a second load started while one runs
                // stops here.
                if (IsBusy)
                    return;
                try
                {
                    IsBusy = true;
                    EnumList();
                    // Sent empty, so this load passes no dates, filters or page size of its own
                    // and relies on RequestParams defaults.
                    var requestParams = new RequestParams
                    {
                    };
                    var list = await _reportService.SalesSummary(requestParams);
                    // Old rows are removed only after the service call returns, so a failed call
                    // leaves them in place.
                    if (ReportDtos.Count != 0)
                        ReportDtos.Clear();

                    foreach (ReportDto item in list)
                    {
                        if (IsAdmin == true)
                        {
                            // For admins, Comm is overwritten with Profit on the returned object
                            // itself. Other users keep Comm as the service sent it.
                            item.Comm = item.Profit;
                        }
                        ReportDtos.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    await Shell.Current.DisplayAlert("Error", "Error msg : " + ex.Message, "OK");

                }
                finally
                {
                    // Runs on success and failure alike, so the refresh indicator stops and
                    // IsNotAdmin follows IsAdmin as IsAdminRole left it.
                    IsBusy = false;
                    IsRefreshing = false;
                    IsNotAdmin = !IsAdmin;

                }
            });



        }

        [RelayCommand]
        async Task Filter()
        {
            IsAdminRole();
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                EnumList();

                var requestParams = new RequestParams
                {
                };
                // Only Filter sets a page size; the constructor's load does not.
                requestParams.PageSize = 1000;
                // A picker left at its default, DateTime.MinValue (year 1, January 1), is sent as
                // no lower bound.
                if (SelectedDateFrom.Date != DateTime.MinValue)
                {
                    // Adding the TimeSpan puts the picked time on the picked date. For example, a
                    // date at midnight plus 14:30:00 gives that date at 14:30:00.
                    DateTime dateTimeFrom = SelectedDateFrom + SelectedTimeFrom;
                    // Formatting to whole seconds and parsing back drops fractions of a second, so
                    // 23:59:59.999 becomes 23:59:59. ParseExact with no styles also returns
                    // DateTimeKind.Unspecified.
                    string dateStringFrom = dateTimeFrom.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    DateTime dateFrom = DateTime.ParseExact(dateStringFrom, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    requestParams.DateFrom = dateFrom;
                }
                if (SelectedDateTo.Date != DateTime.MinValue)
                {
                    DateTime dateTimeTo = SelectedDateTo + SelectedTimeTo;
                    string dateStringTo = dateTimeTo.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    DateTime dateTo = DateTime.ParseExact(dateStringTo, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    requestParams.DateTo = dateTo;
                }
                // Sent even when empty: it is null until something sets SearchText, and an empty
                // string after FilterReset.
                requestParams.Paybill = SearchText;
                if (SelectedTransType != null)
                {
                    TransactionType transactionType;
                    // The names come from Enum.GetNames in EnumList, so this case-insensitive
                    // parse matches a member. If it failed, the out value would be the enum's
                    // default and would still be sent.
                    Enum.TryParse<TransactionType>(SelectedTransType.Name, true, out transactionType);
                    requestParams.TransactionType = transactionType;
                }
                if (SelectedService != null)
                {
                    Service service;
                    Enum.TryParse<Service>(SelectedService.Name, true, out service);
                    requestParams.Service = service;
                }
                if (SelectedProvider != null)
                {
                    Provider provider;
                    Enum.TryParse<Provider>(SelectedProvider.Name, true, out provider);
                    requestParams.Provider = provider;
                }
                if (SelectedTransStatus != null)
                {
                    TransStatus transStatus;
                    Enum.TryParse<TransStatus>(SelectedTransStatus.Name, true, out transStatus);
                    requestParams.Status = transStatus;
                }
                if (SelectedGroupBy != null)
                {
                    GroupBy groupBy;
                    Enum.TryParse<GroupBy>(SelectedGroupBy.Name, true, out groupBy);
                    requestParams.GroupBy = groupBy;
                }

                var list = await _reportService.SalesSummary(requestParams);
                if (ReportDtos.Count != 0)
                    ReportDtos.Clear();

                foreach (ReportDto item in list)
                {
                    if (IsAdmin == true)
                    {
                        item.Comm = item.Profit;
                    }
                    ReportDtos.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Any failure, from building the parameters to adding the rows, ends up here as an
                // alert. The finally block still clears the busy and refreshing flags.
                await Shell.Current.DisplayAlert("Error", "Error msg : " + ex.Message, "OK");

            }
            finally
            {
                IsBusy = false;
                IsRefreshing = false;
                IsNotAdmin = !IsAdmin;
            }
        }

        [RelayCommand]
        async Task OpenFilters()
        {
            // Flips the filter panel flag and keeps the button label in step with it. Nothing is
            // awaited.
            if (IsVisible == false)
            {
                IsVisible = true;
                OpenFilersBtnName = "Close Filters";
            }
            else
            {
                IsVisible = false;
                OpenFilersBtnName = "Open Filters";

            }
        }
        [RelayCommand]
        async void EnumList()
        {
            // Each list is filled only while it is empty, so the calls from every load and reset
            // add no duplicates. Entries follow Enum.GetNames order, which is by underlying value.
            if (TransactionTypes.Count == 0)
            {
                var transactionTypes = System.Enum.GetNames(typeof(TransactionType));

                foreach (var item in transactionTypes)
                {
                    var pickerItem = new TransactionTypeList { Name = item };
                    TransactionTypes.Add(pickerItem);
                }
            }
            if (ServiceLists.Count == 0)
            {
                var serviceTypes = System.Enum.GetNames(typeof(Service));

                foreach (var item in serviceTypes)
                {
                    var pickerItem = new ServiceList { Name = item };
                    ServiceLists.Add(pickerItem);
                }
            }
            if (ProviderLists.Count == 0)
            {
                var providerTypes = System.Enum.GetNames(typeof(Provider));

                foreach (var item in providerTypes)
                {
                    var pickerItem = new ProviderList { Name = item };
                    ProviderLists.Add(pickerItem);
                }
            }
            if (TransStatusTypeLists.Count == 0)
            {
                var transStatusTypes = System.Enum.GetNames(typeof(TransStatus));

                foreach (var item in transStatusTypes)
                {
                    var pickerItem = new TransStatusTypeList { Name = item };
                    TransStatusTypeLists.Add(pickerItem);
                }
            }
            if (GroupByLists.Count == 0)
            {
                var groupByTypes = System.Enum.GetNames(typeof(GroupBy));

                foreach (var item in groupByTypes)
                {
                    var pickerItem = new GroupByList { Name = item };
                    GroupByLists.Add(pickerItem);
                }
            }
            if (SearchByLists.Count == 0)
            {
                var searchByTypes = System.Enum.GetNames(typeof(SearchBy));

                foreach (var item in searchByTypes)
                {
                    var pickerItem = new SearchByList { Name = item };
                    SearchByLists.Add(pickerItem);
                }
            }

        }

        [RelayCommand]
        private async Task FilterReset()
        {
            // Null selections make Filter skip those fields, so they go out unset.
            SelectedService = null;
            SelectedTransType = null;
            SelectedProvider = null;
            SelectedTransStatus = null;
            SelectedGroupBy = null;
            // Fills any picker list that is still empty and leaves the filled ones as they are.
            EnumList();
            // The reset range is the last 30 days, not the 90 the fields start with. Nothing
            // reloads here; the next Filter uses these values.
            SelectedDateFrom = DateTime.Today.AddDays(-30);
            SelectedDateTo = DateTime.Today;
            // DateTime.Today.TimeOfDay is always 00:00:00, so the range starts at midnight of the
            // first day.
            SelectedTimeFrom = DateTime.Today.TimeOfDay;
            // 23:59:59.999, the same end-of-day time the field starts with.
            SelectedTimeTo = DateTime.Today.AddDays(1).AddMilliseconds(-1).TimeOfDay;
            SearchText = "";
        }
    }
}
