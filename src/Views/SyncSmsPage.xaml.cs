/*
 * Builds the page from XAML, then binds it to the view model passed in.
 */
using FenroRo.ViewModels.Sms;
using Microsoft.Maui.Controls;

namespace FenroRo.Views;

public partial class SyncSmsPage : ContentPage
{
    public SyncSmsPage(SmsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
