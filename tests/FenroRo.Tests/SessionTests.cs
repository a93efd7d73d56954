namespace FenroRo.Tests;

public class SessionTests(AppFixture app) : IClassFixture<AppFixture>
{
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
}
