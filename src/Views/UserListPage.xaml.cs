/*
 * Page whose XAML bindings resolve against the users view model passed to its constructor.
 */
using FenroRo.ViewModels.Authy;
using Microsoft.Maui.Controls;

namespace FenroRo.Views;

public partial class UserListPage : ContentPage
{
    public UserListPage(UsersViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
