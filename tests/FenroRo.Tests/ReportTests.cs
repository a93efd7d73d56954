namespace FenroRo.Tests;

public class ReportTests : IClassFixture<AppFixture>
{
    readonly AppFixture app;
    public ReportTests(AppFixture fixture) => app = fixture.Reseed();

    [Fact]
    public void Sales_summary_shows_the_days_and_a_group_by_and_paybill_filter_regroup_the_rows()
    {
        var phone = app.LoggedIn("jane", "Jane#1");
        var screen = phone.Execute("menu Sales Summary");
        // 3% of 100 gives the 3.00 commission.
        Assert.Contains($". {DateTime.Today:yyyy-MM-dd} | 1 | 100 | 3.00", screen);    // 3% paybill commission

        phone.Execute("tap Open Filters");
        phone.Execute("pick Group By = Provider");
        screen = phone.Execute("tap Search");
        // The rate differs per group: 650 at 1% is 6.50, and 425 at 3% is 12.75.
        Assert.Contains("1. Airtel | 2 | 650 | 6.50", screen);
        Assert.Contains("2. Safaricom | 3 | 425 | 12.75", screen);

        phone.Execute("type Paybill = 400200");
        phone.Execute("pick Status = Complete");
        screen = phone.Execute("tap Search");
        Assert.Contains("1. Safaricom | 2 | 175 | 5.25", screen);
        // Paybill and status filters leave a single group.
        Assert.DoesNotContain("2. ", screen);

        screen = phone.Execute("tap Reset");
        Assert.Contains("Picker (Group By): -", screen);
        // The appended newline lets an empty Entry at the very end of the screen still match.
        Assert.Contains("Entry #1 (Paybill): \n", screen + "\n");
    }

    [Fact]
    public void Admins_see_profit_in_the_commission_column()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        phone.Execute("menu Sales Summary");
        phone.Execute("tap Open Filters");
        phone.Execute("pick Group By = Provider");
        var screen = phone.Execute("tap Search");
        // 1000 × (4% − 1%) = 30.00.
        Assert.Contains("Telkom | 1 | 1000 | 30.00", screen);     // vendor 4% less paybill 1%
    }

    [Fact]
    public void Customers_lists_sales_by_customer()
    {
        var screen = app.LoggedIn("jane", "Jane#1").Execute("menu Customers");
        Assert.Contains("1. MARY ATIENO | 2 | 650", screen);
        Assert.Contains("2. JOHN KAMAU | 2 | 350", screen);
        Assert.Contains("3. OLD CUSTOMER | 1 | 75", screen);
    }
}
