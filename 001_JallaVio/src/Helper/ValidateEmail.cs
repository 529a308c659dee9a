/*
 * Wraps the synchronous email check in a completed task, for callers that await it.
 */
using System.Threading.Tasks;
using EvteFen.Tools;

namespace JallaVio.Helper
{
    public static class ValidateEmail
    {
        public static Task<bool> IsValidEmail(string email) => Task.FromResult(RegexUtilities.IsValidEmail(email));
    }
}
