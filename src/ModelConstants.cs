/*
 * Holds one date-time format: year, month, day, a literal T, then 24-hour time to seconds.
 */
namespace Welrodex.App.Model
{
    public static class ModelConstants
    {
        public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
    }
}
