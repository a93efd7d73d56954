namespace FenroRo.Views.Paybill;

/// <summary>
/// Registered as the "AddPaybillPage" route; nothing navigates to it.
/// </summary>
public class AddPaybillPage : ContentPage
{
}
