using System.Text.RegularExpressions;

namespace GSTRAPI
{
    /// <summary>
    /// Checks a GSTIN: state code, PAN, entity number, "Z" and the check character that the
    /// first fourteen characters give.
    /// </summary>
    public static class GSTINValidator
    {
        private const string CHARACTERS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static bool validGSTIN(string gstin)
        {
            if (gstin == null || !Regex.IsMatch(gstin, @"^[0-9]{2}[A-Z]{5}[0-9]{4}[A-Z][1-9A-Z]Z[0-9A-Z]$"))
            {
                return false;
            }
            int sum = 0;
            for (int index = 0; index < 14; index++)
            {
                int product = CHARACTERS.IndexOf(gstin[index]) * (index % 2 == 0 ? 1 : 2);
                sum += product / 36 + product % 36;
            }
            return gstin[14] == CHARACTERS[(36 - sum % 36) % 36];
        }
    }
}
