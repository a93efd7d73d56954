using System.Collections.ObjectModel;

namespace SharedModels;

/// <summary>
/// Carries an outcome flag and a text. No member here has a default, so a field the sender leaves
/// out stays null.
/// </summary>
public class ResponseManager
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
}

public class LoginUserDto
{
    public string User { get; set; }
    public string Password { get; set; }
    public string AppVersion { get; set; }
}

/// <summary>
/// Roles is a single string here, while RegisterDto sends a collection of role names.
/// </summary>
public class ResponseTokenDto
{
    public string UserName { get; set; }
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
    public DateTime AccessTokenExpiryDate { get; set; }
    public DateTime RefreshTokenExpiryDate { get; set; }
    public string Roles { get; set; }
    public string MessageResponse { get; set; }
}

public class RegisterDto
{
    public string Username { get; set; }
    public string Password { get; set; }
    public string ConfirmPassword { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public Collection<string> Roles { get; set; }
}

public class DetailedUserDto
{
    public string Id { get; set; }
    public string UserName { get; set; }
    public string Email { get; set; }
    public string PhoneNumber { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public bool IsReseller { get; set; }
    public bool IsActive { get; set; }
    public bool IsDevfeeEnabled { get; set; }
    public bool IsApproved { get; set; }
    public decimal AccBalThreshold { get; set; }
    public decimal CreditLimit { get; set; }
    public int Duration { get; set; }
    public int Interval { get; set; }
    public int AutoRecordsLimts { get; set; }
    public decimal MaxAmount { get; set; }
    public bool ReInvestComm { get; set; }
    public decimal AirtelResellerCommDep { get; set; }
    public decimal TelkomResellerCommDep { get; set; }
    public decimal SafcomResellerCommDep { get; set; }
}

/// <summary>
/// Adds no members, so an edit carries every DetailedUserDto field, including Id and the balances
/// and limits.
/// </summary>
public class EditUserDto : DetailedUserDto { }
