/*
 * Looks up Visual Studio automation properties by category, page and name and caches each result,
 * so repeated reads skip the DTE query.
 */
namespace Devart.CodeCompare.Vs
{
    using System.Collections.Generic;
    using EnvDTE;
    using EnvDTE80;

    public static class VsPropertyProvider
    {
        private static readonly Dictionary<string, Property> properties = new Dictionary<string, Property>();

        public static Property GetProperty(string category, string page, string propertyName)
        {
            string key = GetKey(category, page, propertyName);
            Property result;
            if (!VsPropertyProvider.properties.TryGetValue(key, out result))
            {
                DTE2 dte2 = VsUtils.DTE as DTE2;
                if (dte2 != null)
                {
                    try
                    {
                        EnvDTE.Properties properties = dte2.get_Properties(category, page);
                        result = properties.Item(propertyName);
                    }
                    catch
                    {
                    }
                    // A failed lookup is stored as null and never retried, while a missing DTE2
                    // stores nothing, so the next call tries again.
                    VsPropertyProvider.properties.Add(key, result);
                }
            }
            return result;
        }

        private static string GetKey(string category, string page, string propertyName)
        {
            // Gives one entry per distinct triple, e.g.
            // FontsAndColors\TextEditor\FontsAndColorsItems.
            return string.Format("{0}\\{1}\\{2}", category, page, propertyName);
        }
    }
}
