using System.Threading.Tasks;
using JallaVio.Services;
using EvteFen.Model.Login;

namespace EvteFen.Services.Interfaces
{
    /// <summary>
    /// Interface for using properties service
    /// </summary>
    public interface ILoginService
    {
        /// <summary>
        /// Return stored login data from device
        /// </summary>
        /// <returns></returns>
        bool CheckLoginData();

        /// <summary>
        /// With mustReloggedIn true the caller asks for a fresh login instead of a cached state.
        /// </summary>
        Task<bool> IsLoggedIn(bool mustReloggedIn = false);

        /// <summary>
        /// Checks if a login is required or not (due to pro subscription)
        /// </summary>
        void DisableLogin();

        Task SetLoginData(string username, string password);

        /// <summary>
        /// Gets the observable boolean variable, if login is needed or not.
        /// This variable is updated just when there is a change.
        /// </summary>
        System.Reactive.Subjects.ISubject<bool> LoginIsNeeded { get; }

        /// <summary>
        /// Admin and super admin flags can be set from outside; CheckUserIsAdmin reads the admin
        /// state.
        /// </summary>
        bool LoginAsAdmin { get; set; }

        bool LoginAsSuperAdmin { get; set; }

        bool LoggedIn { get; }

        bool CheckUserIsAdmin();

        /// <summary>
        /// The device UUID is loaded if one exists and generated otherwise, and device registration
        /// relies on it.
        /// </summary>
        Task LoadOrGeneradeDeviceUuid();

        Task LoadUserState();

        /// <summary>
        /// UserId defaults to empty, so a state can be updated without naming a user.
        /// </summary>
        Task UpdateUserState(AppService.UserStates userState, string UserId = "");

        Task ClearUserData();

        Task<bool> Login();
    }
}
