/*
 * Loads customer sales summaries from ICustomerService into an observable collection the view
 * binds to, starting a load on construction and again whenever the generated
 * GetCustomersListCommand runs.
 */
using System.Threading.Tasks;
using FenroRo.Services;
using SharedModels.ReportModel;
using System.Collections.ObjectModel;

namespace FenroRo.ViewModels;

public partial class CustomersViewModel : BaseViewModel
{
    private readonly ICustomerService _customerService;
    public ObservableCollection<CustomerSalesSummaryDto> Customers { get; } = new ObservableCollection<CustomerSalesSummaryDto>();

    public CustomersViewModel(ICustomerService customerService)
    {
        Title = "Customers List";
        _customerService = customerService;
        GetCustomersList();
    }

    [RelayCommand]
    void GetCustomersList()
    {
        // Runs on the UI thread, so collection updates and the alert happen there.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // The busy check sits inside the queued work, so a request arriving while a load is in
            // flight returns without touching the list.
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                IEnumerable<CustomerSalesSummaryDto> customersList = await _customerService.GetAllCustomers();

                //clear existing list before you populate it 
                if (Customers.Count != 0)
                {
                    Customers.Clear();
                }

                // Adding into the existing collection keeps the bound instance in place.
                foreach (var item in customersList)
                {
                    Customers.Add(item);
                }
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error", "Error msg : " + ex.Message, "OK");
            }
            finally
            {
                // Reset in finally so a failed load still lets the next refresh run.
                IsBusy = false;
            }
        });
    }
}
