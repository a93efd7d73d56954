namespace FenroRo;

/// <summary>
/// Registered as the "MainPage" route; nothing navigates to it.
/// </summary>
public class MainPage : ContentPage
{
}
