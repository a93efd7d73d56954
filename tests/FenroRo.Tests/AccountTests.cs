using FenroRo.Backend;

namespace FenroRo.Tests;

public class AccountTests : IClassFixture<AppFixture>
{
    readonly AppFixture app;
    /// <summary>
    /// xUnit builds a new instance for every test, so Reseed runs before each one and pushes,
    /// transfers or added loans never carry over.
    /// </summary>
    public AccountTests(AppFixture fixture) => app = fixture.Reseed();

    [Fact]
    public void Accounts_lists_own_accounts_and_an_admin_sees_all()
    {
        var screen = app.LoggedIn("jane", "Jane#1").Execute("menu Accounts");
        Assert.Contains("toolbar: [Add Float] [Transfer]", screen);
        Assert.Contains("1. ACC-JANE | 2000", screen);
        Assert.DoesNotContain("ACC-PETER", screen);
        Assert.Contains("ACC-PETER", app.LoggedIn("admin", "Admin#1").Execute("menu Accounts"));
    }

    [Fact]
    public void Add_float_records_the_push_and_returns_to_accounts_and_a_refused_push_after_it_stays_open()
    {
        var phone = app.LoggedIn("jane", "Jane#1");
        phone.Execute("menu Accounts");
        // Every push first gets the confirm alert, and "yes" answers it with the server's response
        // alert.
        string Push(string account)
        {
            phone.Execute("tap Add Float");
            phone.Execute($"type Account = {account}");
            phone.Execute("type Mpesa Number = 254700000003");
            phone.Execute("type Amount = 500");
            Assert.Contains("ALERT \"Alert\": Click Yes to proceed or No to cancel", phone.Execute("tap Submit"));
            return phone.Execute("yes");
        }
        Assert.Contains("ALERT \"Response\": Push request sent successfully", Push("ACC-JANE"));
        // A push that succeeds returns to the list. The refused one below leaves AddFloatPage open
        // so the fields can be corrected.
        Assert.Contains("== AccountsPage", phone.Execute("ok"));
        // Exactly one push is recorded for ACC-JANE, and amount and number are kept as the typed
        // strings.
        var push = Assert.Single(app.Data.PushRequests, p => p.AccountReference == "ACC-JANE");
        Assert.Equal(("500", "254700000003"), (push.Amount, push.PhoneNumber));

        Assert.Contains("ALERT \"Response\": Push request Failed, unknown account ACC-NONE", Push("ACC-NONE"));
        Assert.Contains("== AddFloatPage", phone.Execute("ok"));
    }

    [Fact]
    public void Transfer_moves_the_amount_between_the_accounts_and_returns_to_accounts()
    {
        var phone = app.LoggedIn("jane", "Jane#1");
        phone.Execute("menu Accounts");
        phone.Execute("tap Transfer");
        phone.Execute("type Source Account = ACC-JANE");
        phone.Execute("type Destination Account = ACC-JANE2");
        phone.Execute("type Amount = 300");
        Assert.Contains("ALERT \"Alert\": Do you want to transfer 300 from ACC-JANE to ACC-JANE2", phone.Execute("tap Transfer"));
        Assert.Contains("ALERT \"Response\": Transferred 300", phone.Execute("yes"));
        Assert.Contains("== AccountsPage", phone.Execute("ok"));
        // The list is reloaded before checking: 2000, as listed above, less the 300 moved gives
        // 1700.
        var screen = phone.Execute("refresh");
        Assert.Contains("ACC-JANE | 1700", screen);
        Assert.Contains("ACC-JANE2 | 300", screen);
    }

    [Fact]
    public void Transfer_does_nothing_without_destination_or_amount_and_shows_why_the_server_refuses()
    {
        var phone = app.LoggedIn("jane", "Jane#1");
        phone.Execute("menu Accounts");
        phone.Execute("tap Transfer");
        phone.Execute("type Source Account = ACC-JANE");
        phone.Execute("type Amount = 300");
        // Without a destination, Transfer shows no confirm alert and no response alert.
        Assert.DoesNotContain("ALERT", phone.Execute("tap Transfer"));
        phone.Execute("type Destination Account = ACC-JANE2");
        phone.Execute("type Amount = 0");
        // An amount of 0 is held back like a missing destination.
        Assert.DoesNotContain("ALERT", phone.Execute("tap Transfer"));

        phone.Execute("type Amount = 5000");
        phone.Execute("tap Transfer");
        // The server's refusal text is shown as it stands, and the page stays on TransferTxnPage.
        Assert.Contains("ALERT \"Response\": Balance of ACC-JANE is too small for 5000", phone.Execute("yes"));
        Assert.Contains("== TransferTxnPage", phone.Execute("ok"));
        // Only source and amount change; the destination is still ACC-JANE2.
        phone.Execute("type Source Account = ACC-PETER");
        phone.Execute("type Amount = 10");
        phone.Execute("tap Transfer");
        Assert.Contains("ALERT \"Response\": Account ACC-PETER is not yours", phone.Execute("yes"));
    }

    [Fact]
    public void An_account_opens_its_details_page_and_a_swipe_its_float_summary_of_debtors_by_date()
    {
        // This loan starts tomorrow, so only a request without dates can list it.
        app.Data.Loans.Add(new Loan { Account = "ACC-JANE", Debitor = new() { Name = "NEW DEBTOR", Telephone = "0722000009" }, StartDate = DateTime.Today.AddDays(1), Outstanding = 100 });
        var phone = app.LoggedIn("jane", "Jane#1");
        phone.Execute("menu Accounts");
        var screen = phone.Execute("row 1");
        Assert.Contains("== AccountDetailsPage", screen);
        Assert.Contains("Under development", screen);
        phone.Execute("back");
        screen = phone.Execute("swipe 1");
        Assert.Contains("== AccountNfloatSummaryPage", screen);
        Assert.Contains("Missing Opening Date\nPhone number\n  1. LUCY AKINYI | 0722000003\nDebtors", screen);
        Assert.Contains("GRACE WANJIKU | 0722000001 | Positions from " + DateTime.Today.AddDays(-20).ToString("dd.MMM.yy"), screen);
        Assert.Contains("TOM OTIENO", screen);                        // opened 2 days ago
        Assert.DoesNotContain("SAM KIPTOO", screen);                  // nothing outstanding
        Assert.Contains("NEW DEBTOR", screen);                        // opened tomorrow: no dates sent yet
        // Search sends the default range, which ends today, so the loan opened tomorrow drops out.
        Assert.DoesNotContain("NEW DEBTOR", phone.Execute("tap Search")); // the default range ends today

        // Moving date #2 to ten days ago keeps GRACE (from 20 days ago) and drops TOM (opened 2
        // days ago), so #2 bounds the range's end.
        phone.Execute("date #2 = " + DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd"));
        screen = phone.Execute("tap Search");
        Assert.Contains("GRACE WANJIKU", screen);
        Assert.DoesNotContain("TOM OTIENO", screen);
    }
}
