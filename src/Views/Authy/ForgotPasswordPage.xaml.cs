using FenroRo.ViewModels.Authy;

namespace FenroRo.Views.Authy;
public partial class ForgotPasswordPage : ContentPage
{
	/// <summary>
	/// Injected view model supplies Email, ForgotPasswordCommand, GotoLoginPageCommand and IsNotBusy bindings.
	/// </summary>
	public ForgotPasswordPage(ForgotPasswordViewmodel viewmodel)
	{
		InitializeComponent();
		this.BindingContext = viewmodel;
	}
}
