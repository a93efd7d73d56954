/*
 * Drives an account-and-float summary page for one user over a date range. The constructor
 * defaults the range to today, with the end at 23:59:59.999. The command reads the username from
 * the summary that is currently held, then builds start and end strings in invariant "yyyy-MM-dd
 * HH:mm:ss" form and posts them through IAccountService. It then replaces the held summary with
 * the reply, and the property notifications refresh the two derived loan lists and the
 * HasLoanItems flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;
using SharedModels.ReportModel;
using System.Threading.Tasks;
using System;
using System.Globalization;

namespace FenroRo.ViewModels.Account
{
    [QueryProperty(nameof(AccountNfloatSummaryDto), "AccountNfloatSummaryDto")]
    public partial class AccountNfloatSummaryViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;

        [ObservableProperty]
        DateTime _SelectedDateFrom;

        [ObservableProperty]
        DateTime _SelectedDateTo;

        [ObservableProperty]
        DateTime _MinDate;

        [ObservableProperty]
        DateTime _MaxDate;

        [ObservableProperty]
        TimeSpan _SelectedTimeTo;

        /// <summary>
        /// A new summary also raises change events for the three dependent properties below, so any
        /// bound lists update without extra calls.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(MissingOpeningDateLoanItems), nameof(CurrentAllDueLoanItems), nameof(HasLoanItems))]
        AccountNfloatSummaryDto accountNfloatSummaryDto;

        [ObservableProperty]
        LoanItemDto _SelectedLoanItem;

        /// <summary>
        /// Falls back to a fresh empty list when there is no summary, so bindings and HasLoanItems
        /// never see null.
        /// </summary>
        public List<LoanItemDto> MissingOpeningDateLoanItems => AccountNfloatSummaryDto?.MissingOpeningDateLoanItems ?? new();
        public List<LoanItemDto> CurrentAllDueLoanItems => AccountNfloatSummaryDto?.CurrentAllDueLoanItems ?? new();
        /// <summary>
        /// True when either list has at least one item.
        /// </summary>
        public bool HasLoanItems => MissingOpeningDateLoanItems.Count > 0 || CurrentAllDueLoanItems.Count > 0;

        public AccountNfloatSummaryViewModel(IAccountService accountService)
        {
            SelectedDateFrom = DateTime.Today; // Set to today midnight
            // For a given day D, this gives D 23:59:59.999, the last moment of that day.
            SelectedDateTo = DateTime.Today.AddDays(1).AddMilliseconds(-1); // Set to end of day
            MinDate = DateTime.Today.AddMonths(-6); // Minimum date to six months ago
            MaxDate = DateTime.Today.AddDays(1).AddMilliseconds(-1); // Set max date to end of today
            // Holds 23:59:59.999; it is added to SelectedDateTo's date when the request is built.
            SelectedTimeTo = DateTime.Today.AddDays(1).AddMilliseconds(-1).TimeOfDay; // Set current time to end of the day
            _accountService = accountService;
        }


        [RelayCommand]
        public async Task AccountNfloatSummary()
        {
            if (IsBusy) return;

            try
            {
                IsBusy = true;

                // Validate the username input
                if (string.IsNullOrWhiteSpace(AccountNfloatSummaryDto.UserName))
                {
                    await Shell.Current.DisplayAlert("Error", "Username cannot be empty.", "OK");
                    // This return sits inside the try, so the finally block still clears IsBusy.
                    return;
                }

                // Format the dates
                var txtendDate = SelectedDateTo.Date.Add(SelectedTimeTo).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                var model = new AccountNfloatDto
                {
                    UserName = AccountNfloatSummaryDto.UserName,
                    StartDate = SelectedDateFrom.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    EndDate = txtendDate
                };

                // Retrieve response from the service
                AccountNfloatSummaryDto = await _accountService.AccountNfloatSummary(model);

                if (AccountNfloatSummaryDto == null)
                {
                    await Shell.Current.DisplayAlert("Error", "Failed to retrieve account summary.", "OK");
                }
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
    }
}
