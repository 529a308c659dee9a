/*
 * Credentials that LoginService serializes as the body of its login request.
 */
using JallaVio.Model.REST.Purchase;

namespace EvteFen.Model.Login
{
    public class LoginModel
    {
        public string Username { get; set; }
        public string Password { get; set; }      
        public bool RememberMe { get; set; }
    }
}
