/*
 * Contract for listing users, fetching one by string id, and saving user edits.
 */
using SharedModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenroRo.Services
{
    public interface IUserService
    {
        Task<List<DetailedUserDto>> Users();
        Task<ResponseManager> UpdateUser(EditUserDto model);

        Task<DetailedUserDto> UserDetails(string Id);
    }
}
