using System.IdentityModel.Tokens.Jwt;
using Newtonsoft.Json;
using SharedModels;

namespace FenroRo.Tests;

public class SessionTests : IClassFixture<AppFixture>
{
    readonly AppFixture app;
    public SessionTests(AppFixture fixture) => app = fixture.Reseed();

    /// <summary>
    /// A fresh file per test keeps one test's saved session from being read by another.
    /// </summary>
    static string Prefs() => Path.Combine(Path.GetTempPath(), $"fenroro-test-{Guid.NewGuid():N}.json");

    [Fact]
    public void Login_reaches_the_transactions_with_the_announcement_and_own_rows()
    {
        var phone = app.Phone();
        Assert.Contains("== LoginPage", phone.StartScreen);
        phone.Execute("type User Name = jane");
        phone.Execute("type Password = Jane#1");
        var screen = phone.Execute("tap Login");
        Assert.Contains("== TransactionsPage", screen);
        Assert.Contains("Airtel float topped up, sales resume", screen);
        Assert.Contains("QAB1000001 |", screen);
        Assert.DoesNotContain("QAB1000004", screen);   // the admin's row
    }

    [Fact]
    public void A_saved_session_survives_a_restart_and_sign_out_ends_it()
    {
        var prefs = Prefs();
        var phone = app.Phone(prefs);
        phone.Execute("type User Name = jane");
        phone.Execute("type Password = Jane#1");
        phone.Execute("tap Login");

        // A second phone on the same file stands for an app restart and starts without a login.
        var restarted = app.Phone(prefs);
        Assert.Contains("== TransactionsPage", restarted.StartScreen);
        Assert.Contains("QAB1000001 |", restarted.StartScreen);

        Assert.Contains("== LoginPage", restarted.Execute("menu Sign Out"));
        // Sign out removes the session key from the file, so the next start lands on login.
        Assert.DoesNotContain("TokensDetails", File.ReadAllText(prefs));
        Assert.Contains("== LoginPage", app.Phone(prefs).StartScreen);
    }

    [Fact]
    public void An_expired_session_is_told_and_sent_to_login()
    {
        var prefs = Prefs();
        // The token expired an hour ago, so the saved session loads but counts as expired.
        var expired = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
            notBefore: DateTime.UtcNow.AddHours(-3), expires: DateTime.UtcNow.AddHours(-1)));
        var token = JsonConvert.SerializeObject(new ResponseTokenDto { UserName = "jane", AccessToken = expired, Roles = "USER" });
        // The prefs file is a JSON map of strings, and the session sits under TokensDetails as
        // Newtonsoft-serialised JSON.
        File.WriteAllText(prefs, System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string> { ["TokensDetails"] = token }));

        var phone = app.Phone(prefs);
        Assert.Contains("ALERT \"User session expired\": Please login again", phone.StartScreen);
        var screen = phone.Execute("ok");
        Assert.Contains("== LoginPage", screen);
        // After ok, login is shown without a second alert.
        Assert.DoesNotContain("ALERT", screen);
    }

    [Theory]
    [InlineData("jane", "", "ALERT \"Error\": Username and Password cannot be empty.")]
    [InlineData("jane", "wrong", "ALERT \"Error\": Invalid user name or password.")]
    public void Login_refusals_are_shown_and_stay_on_login(string user, string password, string alert)
    {
        var phone = app.Phone();
        phone.Execute($"type User Name = {user}");
        phone.Execute($"type Password = {password}");
        var screen = phone.Execute("tap Login");
        Assert.Contains(alert, screen);
        Assert.Contains("== LoginPage", phone.Execute("ok"));
    }

    [Fact]
    public void An_app_older_than_the_servers_minimum_is_asked_to_update_and_yes_opens_the_link()
    {
        var minimum = app.Data.MinAppVersion;
        // 9.0.0 is above the app's own v1.2.0. It is restored in finally because the fixture is
        // shared by this class's tests.
        app.Data.MinAppVersion = "9.0.0";
        try
        {
            var phone = app.Phone();
            phone.Execute("type User Name = jane");
            phone.Execute("type Password = Jane#1");
            Assert.Contains("ALERT \"Alert\": App UPDATE REQUIRED", phone.Execute("tap Login"));
            var screen = phone.Execute("yes");
            // Yes hands the link to the launcher, and the app stays on login.
            Assert.Contains("[launcher] opening https://updates.fenroro.example/fenroro.apk", screen);
            Assert.Contains("== LoginPage", screen);
        }
        finally { app.Data.MinAppVersion = minimum; }
    }

    [Fact]
    public void Forgot_password_sends_the_request_confirms_and_returns_to_login()
    {
        var phone = app.Phone();
        phone.Execute("tap Forgot Password");
        phone.Execute("type Email = peter@fenroro.example");
        Assert.Contains("ALERT \"Response\": Instructions to reset password sent", phone.Execute("tap Submit"));
        Assert.Contains("== LoginPage", phone.Execute("ok"));
        Assert.Contains("peter@fenroro.example", app.Data.ResetRequests);

        phone.Execute("tap Forgot Password");
        phone.Execute("type Email = peter@fenroro.example");
        App.url = AppFixture.Unreachable();
        Assert.Contains("ALERT \"Error\": Error msg : ", phone.Execute("tap Submit"));
        Assert.Contains("== ForgotPasswordPage", phone.Execute("ok"));
    }

    [Fact]
    public void Sign_up_registers_a_user_who_can_then_log_in_and_a_taken_name_is_refused()
    {
        var phone = app.Phone();
        phone.Execute("tap Sign Up");
        phone.Execute("type User Name = wanjiku");
        phone.Execute("type Email = wanjiku@fenroro.example");
        phone.Execute("type Password = W#1");
        phone.Execute("type Confirm Password = W#1");
        phone.Execute("type Own Paybill (YES/NO) = NO");
        Assert.Contains("ALERT \"Response\": User wanjiku registered", phone.Execute("tap Submit"));
        // Answering NO to Own Paybill registers the user with the single role "User".
        Assert.Equal(["User"], app.Data.Users.Single(u => u.UserName == "wanjiku").Roles);
        phone.Execute("ok");
        // Submitting the same form again is refused by the server.
        Assert.Contains("ALERT \"Response\": User name wanjiku is already taken", phone.Execute("tap Submit"));
        phone.Execute("ok");

        Assert.Contains("== LoginPage", phone.Execute("tap Back to SignIn"));
        phone.Execute("type User Name = wanjiku");
        phone.Execute("type Password = W#1");
        Assert.Contains("== TransactionsPage", phone.Execute("tap Login"));
    }

    [Fact]
    public void Flyout_shows_the_apps_name_and_version()
    {
        var flyout = app.LoggedIn("jane", "Jane#1").Execute("menu");
        Assert.Contains("FENRORO", flyout);
        Assert.Contains(" v1.2.0", flyout);
        Assert.Contains("  Sync Sms", flyout);
    }
}
