/*
 * Shows one user's details passed in by Shell navigation, reloads them from the user service, and
 * saves edits by mapping the bound details to an edit DTO, sending the update and reloading. Both
 * service commands share the busy flag, so only one runs at a time, and IsRefreshing is set and
 * cleared alongside it.
 */
using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;

namespace FenroRo.ViewModels.Authy
{
    [QueryProperty(nameof(DetailedUserDto), nameof(DetailedUserDto))]
    public partial class UserDetailsViewModel : BaseViewModel
    {
        [ObservableProperty]
        bool isRefreshing;
        /// <summary>
        /// Filled from the "DetailedUserDto" query parameter, which the users list sends; every
        /// command that calls the service needs it to be non-null.
        /// </summary>
        [ObservableProperty]
        DetailedUserDto _DetailedUserDto;
        [ObservableProperty]
        int _UserId;

        private readonly IUserService _userService;
        private readonly IMapper _mapper;

        public UserDetailsViewModel(IMapper mapper, IUserService userService)
        {
            _mapper = mapper;
            _userService = userService;
            IsAdminRole();
        }

        [RelayCommand]
        private async void UserDetail()
        {
            // Without details there is no Id to load, so an alert is shown instead.
            if (DetailedUserDto == null)
            {
                await Shell.Current.DisplayAlert("Response", "Null state", "OK");
                return;
            }

            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                IsRefreshing = true;
                // Replaces the bound object with a fresh copy fetched by the current Id, so any
                // unsaved edits held in it are discarded.
                DetailedUserDto = await _userService.UserDetails(DetailedUserDto.Id);

            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error", $"Error msg: {ex.Message}", "OK");
            }
            finally
            {
                IsBusy = false;
                IsRefreshing = false;
            }
        }

        [RelayCommand]
        private async void EditUser()
        {

            if (DetailedUserDto == null)
            {
                await Shell.Current.DisplayAlert("Response", "Null state", "OK");
                return;
            }

            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                IsRefreshing = true;
                // Maps from the bound DetailedUserDto as it stands, so any edits bound into it are
                // included in the update.
                EditUserDto editUser = _mapper.Map<EditUserDto>(DetailedUserDto);
                var response = await _userService.UpdateUser(editUser);
                // A null message shows an empty alert body rather than failing.
                await Shell.Current.DisplayAlert("Response", response.Message ?? "", "OK");
                // Refreshes the details after the update here rather than through UserDetail, which
                // would stop at IsBusy, still true.
                DetailedUserDto = await _userService.UserDetails(DetailedUserDto.Id);
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error", $"Error msg: {ex.Message}", "OK");
            }
            finally
            {
                IsBusy = false;
                IsRefreshing = false;
            }
        }

        [RelayCommand]
        private async void Cancel()
        {
            // ".." goes back one page in the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }


    }

}
