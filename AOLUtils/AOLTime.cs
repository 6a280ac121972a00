using System;

namespace AOLUtils
{
    public static class AOLTime
    {
        // The current date and time to the second, valid in a folder name, as "20261213_235901".
        public static string TimeAsFileFolderNameSuffixShort()
        {
            return DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }
    }
}
