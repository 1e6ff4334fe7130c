namespace Welrodex.Model.Services
{
    public static class WalletHelpers
    {
        /// <summary>
        /// Shortens an address for display to its first 6 and last 4 characters; "0x0f0f0f0f0f0f0f"
        /// gives "0x0f0f...0f0f". Values of 10 characters or fewer are returned as they are.
        /// </summary>
        public static string FormatAddress(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= 10)
            {
                return value;
            }

            return value.Substring(0, 6) + "..." + value.Substring(value.Length - 4);
        }
    }
}
