using System.Collections.Generic;

namespace AOLUtils
{
    public static class ArrayUtils
    {
        // Upper-case name to name; a null array gives an empty dictionary.
        public static string Array2Dictionary(string[] arr, out Dictionary<string, string> dic)
        {
            dic = new Dictionary<string, string>();
            if (arr != null)
            {
                foreach (string sItem in arr)
                {
                    dic[sItem.ToUpper()] = sItem;
                }
            }
            return "";
        }
    }
}
