/*
 * Declares an internal view model class for adding paybills; it has no members.
 */
namespace FenroRo.ViewModels.Paybill;

internal class AddPaybillViewModel
{
}
