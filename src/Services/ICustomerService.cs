/*
 * Contract with one call that returns customer sales summaries as a sequence.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SharedModels.ReportModel;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace FenroRo.Services
{
    public interface ICustomerService
    {
        Task<IEnumerable<CustomerSalesSummaryDto>> GetAllCustomers();

    }

}
