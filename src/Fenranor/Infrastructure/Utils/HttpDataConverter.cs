/*
 * Converts byte counts to binary units, where 1 KB is 1,024 bytes, returning doubles, and formats
 * them with two decimals and a unit suffix.
 */
namespace Fenranor.Infrastructure.Utils
{
    public static class HttpDataConverter
    {
        private const int ByteToKB = 1024;
        private const int ByteToMB = ByteToKB * 1024;
        private const int ByteToGB = ByteToMB * 1024;
        /// <summary>
        /// The 1024L literal makes this product a long, since 1024 to the fourth power exceeds the
        /// int range.
        /// </summary>
        private const long ByteToTB = ByteToGB * 1024L;

        public static double ConvertBytesToKilobytes(long bytes)
        {
            // Casting the divisor to double keeps the fraction: 1536 bytes gives 1.5.
            return bytes / (double)ByteToKB;
        }

        public static string ConvertBytesToKilobytesString(long bytes)
        {
            // The "0.00" format rounds to two places with the current culture's decimal separator:
            // 1536 bytes becomes "1.50 KB".
            return $"{ConvertBytesToKilobytes(bytes):0.00} KB";
        }

        public static double ConvertBytesToMegabytes(long bytes)
        {
            return bytes / (double)ByteToMB;
        }

        public static string ConvertBytesToMegabytesString(long bytes)
        {
            return $"{ConvertBytesToMegabytes(bytes):0.00} MB";
        }

        public static double ConvertBytesToGigabytes(long bytes)
        {
            return bytes / (double)ByteToGB;
        }

        public static string ConvertBytesToGigabytesString(long bytes)
        {
            return $"{ConvertBytesToGigabytes(bytes):0.00} GB";
        }

        public static double ConvertBytesToTerabytes(long bytes)
        {
            return bytes / (double)ByteToTB;
        }

        public static string ConvertBytesToTerabytesString(long bytes)
        {
            return $"{ConvertBytesToTerabytes(bytes):0.00} TB";
        }
    }
}
