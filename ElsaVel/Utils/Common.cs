/*
 * Adds a ValidateEmail string extension that reports whether an address matches an email regex.
 */
using System.Text.RegularExpressions;

namespace ElsaVel.Utils
{
    public static class Common
    {
        public static bool ValidateEmail(this string email)
        {
            // Accepts a domain made of dotted labels or a bracketed IPv4-style prefix, ending in a
            // part of 2–4 letters or 1–3 digits. A null email makes Regex.Match throw.
            Regex rx = new Regex(@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");

            if (rx.Match(email).Success)
                return true;
            else
                return false;
        }
    }
}
