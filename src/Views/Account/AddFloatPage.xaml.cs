/*
 * Loads the page's XAML layout, then binds it to the view model passed in.
 */
using FenroRo.ViewModels.Account;

namespace FenroRo.Views.Account;

public partial class AddFloatPage : ContentPage
{
	public AddFloatPage(AddFloatViewmodel viewmodel)
	{
		InitializeComponent();
        BindingContext = viewmodel;
	}
}
