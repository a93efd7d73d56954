namespace FenroRo.Views;

/// <summary>
/// Registered as the "EditTransactionPage" route; nothing navigates to it (TxnDetailsPage edits).
/// </summary>
public class EditTransactionPage : ContentPage
{
}
