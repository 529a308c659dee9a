using System;
using System.Text.RegularExpressions;

namespace EvteFen.Tools
{
    public static class RegexUtilities
    {
        /// <summary>
        /// One "@" between a local part and a domain with at least one dot; no blanks.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)+$", RegexOptions.None, TimeSpan.FromMilliseconds(250));
        }
    }
}
