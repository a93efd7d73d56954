/*
 * Contract for listing vendors, fetching one by int id, saving edits, and switching P2P on or off
 * for a named vendor.
 */
using SharedModels;
using SharedModels.Vendor;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenroRo.Services
{
    public interface IVendorService
    {
        Task<List<VendorDto>> Vendors();
        Task<ResponseManager> EditVendor(UpdateVendorsDto model);
        Task<VendorDto> VendorDetails(int Id);
        Task<bool> TurnP2pOnOff(string vendorName, bool status);
    }
}
