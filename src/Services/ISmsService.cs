/*
 * Contract for reading payment SMS on the device: checking SMS permission, turning M-Pesa and
 * Airtel Money messages into transaction records, resolving a user id and completing P2P.
 */
using SharedModels;

namespace FenroRo.Services
{
    public interface ISmsService
    {
        Task<Microsoft.Maui.ApplicationModel.PermissionStatus> CheckAndRequestSMSPermission();
        void ReadEvnoRaSmes();
        Task<List<DetailedTransactionDto>> ReadMpesaSmes(string paybill, string userid, int TimetoSync);
        Task<string> GetUserId(string bearerToken);
        Task<List<DetailedTransactionDto>> ReadAirtelMoneySmes(string userid, int TimetoSync);
        Task<ResponseManager> CompleteP2P(string mref);
    }
}
