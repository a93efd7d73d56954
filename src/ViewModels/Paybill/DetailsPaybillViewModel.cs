/*
 * Backs a paybill details page. Shell navigation supplies DetailedPaybillDto through the query
 * attribute, and the commands re-fetch it, save it or leave the page. PaybillDetail re-fetches the
 * paybill by Id. EditPaybill maps the shown object to an update DTO, sends it, shows the service's
 * message and re-fetches. The two share IsBusy as a guard, so a command started while another runs
 * returns at once; both clear IsBusy and IsRefreshing in finally and show errors as alerts instead
 * of throwing.
 */
using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;

namespace FenroRo.ViewModels.Paybill;

[QueryProperty("DetailedPaybillDto", "DetailedPaybillDto")]
public partial class DetailsPaybillViewModel : BaseViewModel
{
    /// <summary>
    /// Set while a fetch or save runs and cleared in finally, so a refresh indicator can follow it.
    /// </summary>
    [ObservableProperty]
    private bool isRefreshing;
    [ObservableProperty]
    private DatailedPaybillDto _DetailedPaybillDto;
    /// <summary>
    /// Copied from the shown paybill's Id during an edit; no other code here reads it.
    /// </summary>
    [ObservableProperty]
    private int _PaybillNoId;
    readonly IPaybillService _paybillService;
    readonly IMapper _mapper;
    public DetailsPaybillViewModel(IPaybillService paybillService, IMapper mapper)
    {

        _paybillService = paybillService;
        _mapper = mapper;
    }


    /// <summary>
    /// Needs DetailedPaybillDto set, otherwise shows "Null state". Fetches the shown paybill by its
    /// Id and shows what comes back.
    /// </summary>
    [RelayCommand]
    async void PaybillDetail()
    {
        if (DetailedPaybillDto != null)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                IsRefreshing = true;
                // Replaces the whole object, so edits not yet sent through EditPaybill are lost.
                DetailedPaybillDto = await _paybillService.PaybillDetails(DetailedPaybillDto.Id);


            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error", $"Error msg: {ex.Message}", "OK");
            }
            finally
            {   IsBusy = false;
                IsRefreshing = false;
            }

        }
        else
        {
            await Shell.Current.DisplayAlert("Response", "Null state", "OK");
        }
    }

    [RelayCommand]
    async void EditPaybill()
    {
        if (DetailedPaybillDto != null)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                IsRefreshing = true;
                PaybillNoId = DetailedPaybillDto.Id;
                // AutoMapper builds the update DTO from the current, possibly edited, details
                // object.
                UpdatePaybillDto detailedUpdatePaybillDto = _mapper.Map<UpdatePaybillDto>(DetailedPaybillDto);
                var response = await _paybillService.EditPaybill(detailedUpdatePaybillDto);
                await Shell.Current.DisplayAlert("Response", $"{response.Message}", "OK");
                // Fetched here rather than through PaybillDetail, which would stop at IsBusy, still true.
                DetailedPaybillDto = await _paybillService.PaybillDetails(DetailedPaybillDto.Id);

            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error", $"Error msg: {ex.Message}", "OK");
            }
            finally
            {   IsBusy = false;
                IsRefreshing = false;
            }

        }
        else
        {
            await Shell.Current.DisplayAlert("Response", "Null state", "OK");
        }
    }


    [RelayCommand]
    async void Cancel()
    {
        // ".." pops one level off the Shell navigation stack.
        await Shell.Current.GoToAsync("..");
    }
}
