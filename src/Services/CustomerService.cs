/*
 * Fetches customer sales summaries, acquisition reports, customer details and transaction lists
 * from the backend's Customer endpoints, and posts single and bulk SMS requests. The read methods
 * turn a non-2xx reply into an empty list or object, except GetAllCustomers, which returns null.
 * Query values go into the URL as their string form, so a null field yields an empty value and an
 * enum yields its member name.
 */
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using SharedModels;
using SharedModels.Customer;
using SharedModels.ReportModel;
using SharedModels.ViewModels;
using System.IdentityModel.Tokens.Jwt;
using System.IO.IsolatedStorage;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;

namespace FenroRo.Services
{
    /// <summary>
    /// Wraps the customer report and SMS endpoints. Every call first runs App.CheckLoginStatus on a
    /// fresh HttpClient. SendSms and SendBulkSmses keep the server's reply in the responseManager
    /// field; a refused or failed send answers with a new one.
    /// </summary>
    public class CustomerService : ICustomerService
    {
        ResponseManager responseManager = new ResponseManager();

        public CustomerService()
        {
        }

        /// <summary>
        /// Calls the sales endpoint with no filters and returns at most the first 200 entries. Take
        /// is lazy, so the cut happens when the caller enumerates the result. A non-2xx reply
        /// returns null rather than an empty sequence.
        /// </summary>
        public async Task<IEnumerable<CustomerSalesSummaryDto>> GetAllCustomers()
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            var customerList = new List<CustomerSalesSummaryDto>();
            using var response = await client.GetAsync($"/api/Customer/SalesByCustomer");

            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;

                customerList = JsonConvert.DeserializeObject<List<CustomerSalesSummaryDto>>(apiResponse);

                return customerList.Take(200);
            }
            return null;
        }     

        public async Task<List<CustomerSalesSummaryDto>> SalesByCustomer(RequestParams requestParams)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var customerList = new List<CustomerSalesSummaryDto>();

            // Every filter is interpolated as its string form; for example, a null Status produces
            // "Status=&", and Paybill "123" ends the URL with "Paybill=123".
            using var response = await client.GetAsync($"/api/Customer/SalesByCustomer?Status={requestParams.Status}&" +
                    $"transactionType={requestParams.TransactionType}&Service={requestParams.Service}&" +
                    $"DateFrom={requestParams.DateFrom}&DateTo={requestParams.DateTo}&" +
                    $"Paybill={requestParams.Paybill}");

            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;
                customerList = JsonConvert.DeserializeObject<List<CustomerSalesSummaryDto>>(apiResponse);
            }
            return customerList;
        }

        public async Task<List<CustomerSalesSummaryDto>> DistinctCustomerList(DistinctCustomerDto requestParams)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var customerList = new List<CustomerSalesSummaryDto>();

            using var response = await client.GetAsync($"/api/Customer/DistinctCustomerList?PageSize={requestParams.Service}&" +
                    $"Status={requestParams.Status}&" +
                    $"Paybill={requestParams.Paybill}&" +
                    $"DateFrom={requestParams.DateFrom}&DateTo={requestParams.DateTo}");

            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;
                customerList = JsonConvert.DeserializeObject<List<CustomerSalesSummaryDto>>(apiResponse);
            }
            return customerList;
        }

        public async Task<List<CustomerAcquisitionReportDto>> CustomerAcquisition(string paybill, Service service)
        {
            List<CustomerAcquisitionReportDto> customerAcquisitionReportDto = new List<CustomerAcquisitionReportDto>();
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            // service is written by its enum member name, so Service.All becomes "service=All".
            using var response = await client.GetAsync($"/api/Customer/CustomerAcquisition?Paybill={paybill}&service={service}");
            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;

                customerAcquisitionReportDto = JsonConvert.DeserializeObject<List<CustomerAcquisitionReportDto>>(apiResponse);
            }
            return customerAcquisitionReportDto;
        }


        //query paybill
        public async Task<List<CustomerAcquisitionReportDto>> QueryPaybill(string paybill)
        {
            List<CustomerAcquisitionReportDto> customerAcquisitionReportDto = new List<CustomerAcquisitionReportDto>();
            // A null, empty or whitespace paybill returns an empty list without any request;
            // otherwise the same CustomerAcquisition endpoint is queried with no service filter.
            if (string.IsNullOrWhiteSpace(paybill))
            {
                return customerAcquisitionReportDto;
            }

            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            using HttpResponseMessage response = await client.GetAsync($"/api/Customer/CustomerAcquisition?Paybill=" + paybill);

            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;
                customerAcquisitionReportDto = JsonConvert.DeserializeObject<List<CustomerAcquisitionReportDto>>(apiResponse);
            }
            return customerAcquisitionReportDto;
        }

        /// <summary>
        /// Grp is sent as the phoneNo query value; a non-2xx reply gives an empty CustomerDto
        /// rather than null.
        /// </summary>
        public async Task<CustomerDto> CustomerDetails(string Grp)
        {
            CustomerDto customerDto = new CustomerDto();
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            using HttpResponseMessage response = await client.GetAsync($"/api/Customer/CustomerDetails?phoneNo=" + Grp);
            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;

                 customerDto = JsonConvert.DeserializeObject<CustomerDto>(apiResponse);
            }
            return customerDto;
        }

        /// <summary>
        /// Returns the customers both as objects and as a JSON string built from a copy of the
        /// list, together with the request's Paybill and Service. Two status values are sent:
        /// requestParams.Status as status and the status argument as status1.
        /// </summary>
        public async Task<CustomersDtoVM> CustomerDetailsList(DistinctCustomerDto requestParams, string status)
        {

            List<CustomerDto> customerDto = new List<CustomerDto>();
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            using HttpResponseMessage response = await client.GetAsync($"/api/Customer/CustomerDetailsList?status={requestParams.Status}&paybill={requestParams.Paybill}&service={requestParams.Service}&name={requestParams.Name}&status1={status}");
            var customers = new List<CustomerDto>();

            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;

                customerDto = JsonConvert.DeserializeObject<List<CustomerDto>>(apiResponse);

                foreach (var customer in customerDto)
                {
                    customers.Add(customer);
                }
            }
            // On a non-2xx reply both lists stay empty, so Customers is "[]" and CustomersDto is
            // an empty list.
            var jsonString = JsonConvert.SerializeObject(customers);

            return new CustomersDtoVM
            {
                CustomersDto =  customerDto,
                Customers =  jsonString,
                Paybill = requestParams.Paybill,
                Service = requestParams.Service
            };

        }

        /// <summary>
        /// phoneNo selects whose transactions are listed; a non-2xx reply returns an empty list.
        /// </summary>
        public async Task<List<CustomerDto>> CustomerTransList(string phoneNo)
        {
            List<CustomerDto> customerDto = new List<CustomerDto>();
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            using HttpResponseMessage response = await client.GetAsync($"/api/Customer/CustomerTransList?phoneNo=" + phoneNo);

            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;

                customerDto = JsonConvert.DeserializeObject<List<CustomerDto>>(apiResponse);

            }
            return customerDto;

        }


        public async Task<ResponseManager> SendSms(string Number, string Message, Service Service, string Paybill, string Name)
        {
            // Only null is refused here; an empty number or message is still posted to the server.
            if (Number == null || Message == null)
            {
                responseManager = new ResponseManager { IsSuccess = false, Message = "no phone number found or message is null" };
                return responseManager;
            }

            var model = new SendSmsDto { To = Number, Msg = Message, Service = Service, Paybill = Paybill, Name = Name };
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var httpContent = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.PostAsync("/api/Customer/AdvantaSendSms", httpContent);

            // The body is read before the status check so that a failed reply's text can go into
            // the message; for example, a 400 with body "bad number" gives "Failed bad number".
            var apiResponse = response.Content.ReadAsStringAsync().Result;

            // On success the whole ResponseManager is replaced by the server's reply; on failure by a
            // new one, so no earlier success carries over.
            if (response.IsSuccessStatusCode)
            {
                responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiResponse);
            }

            else
            {
               responseManager = new ResponseManager { IsSuccess = false, Message = "Failed " + apiResponse };
            }
           
            return responseManager;
        }
        public async Task<ResponseManager> SendBulkSmses(string customers, string Message, Service Service, string Paybill, string Name)
        {
            // Refused only when no customers string is given and the service is All; a null
            // customers string with any other Service value is still posted, with CustomersList
            // left null.
            if (customers == null && Service ==  Service.All )
            {
                responseManager = new ResponseManager { IsSuccess = false, Message = "no phone number found" };
                return responseManager;
            }

            // customers is passed through unchanged as one string in CustomersList, and To stays
            // unset, unlike SendSms.
            var model = new SendSmsDto { CustomersList = customers,  Msg = Message, Service = Service, Paybill = Paybill, Name = Name };
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var httpContent = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.PostAsync("/api/Customer/SendBulkSmses", httpContent);

            var apiResponse = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiResponse);
            }

            else
            {
                // Same handling as SendSms, but here the failure text is prefixed with "Failed, "
                // including the comma.
                responseManager = new ResponseManager { IsSuccess = false, Message = "Failed, " + apiResponse };
            }
            return responseManager;
        }

    }
}
