/*
 * Appends query parameters to a URL path, starting with "?" or "&" depending on whether the path
 * already holds a "?". For example, BuildQuery on "units" with 0, 20 and "c1" gives
 * "units?startIndex=0&numberOfRecords=20&companyId=c1".
 */
using System;
namespace BusinessLayer
{
    public static class StringExtensions
    {
        public static string BuildQuery(this string basePath, int startingIndex, int numberOfRecords, string companyId)
        {
            string initSign = basePath.Contains("?") ? "&" : "?";
            return $"{basePath}{initSign}startIndex={startingIndex}&numberOfRecords={numberOfRecords}&companyId={companyId}";
        }

        public static string BuildPath<T>(this string basePath, string paramName, T value)
        {
            if (!basePath.Contains("?"))
                return $"{basePath}?{paramName}={value}";
            else
                return $"{basePath}&{paramName}={value}";
        }
    }
}
