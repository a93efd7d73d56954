/*
 * Contract for account access: sign-up with a paybill, resending confirmation mail, password
 * reset, and login returning tokens. It also fetches a user or a paybill, each with a
 * caller-supplied token.
 */
using SharedModels;
using System.Threading.Tasks;

namespace FenroRo.Services
{
    public interface IAuthyService
    {
        Task<ResponseManager> SignUp(RegisterDto registerDto, string ownPaybill);
        Task<ResponseManager> ResendConfirmationEmail();

        Task<DatailedPaybillDto> GetPaybillByRef(string refUserId, string token);

        Task<ResponseManager> ForgotPassword(string email);

        Task<ResponseTokenDto> Login(LoginUserDto loginDto);
        Task<DetailedUserDto> GetUser(string token, string userName);
    }
}
