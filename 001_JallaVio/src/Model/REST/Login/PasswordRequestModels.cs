/*
 * Request bodies for the two steps of a password reset: first asking by email address, then
 * setting the new password twice with the reset code.
 */
namespace JallaVio.Model.REST.Login
{
    public class ForgotPasswordRequestModel
    {
        public string Email { get; set; }
        public string lng { get; set; }
    }

    public class ConfirmPasswordRequestModel
    {
        /// <summary>The reset code from the mail.</summary>
        public string Hash { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
