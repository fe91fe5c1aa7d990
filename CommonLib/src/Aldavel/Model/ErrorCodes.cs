/*
 * Turns an error payload into readable text. It pulls out the numeric codes and looks each one up
 * in APIErrorCodesList.xml, which is loaded from the application base directory on every call.
 * Null yields an empty string, and text without "errorCodes" is returned unchanged.
 */
namespace Aldavel.Model
{
    using System;
    using System.Text;
    using System.Xml;
    using System.Text.RegularExpressions;
    public class ErrorCodes
    {
        public string GetErrorDescription(string errorCode)
        {
            if (errorCode == null)
                return "";

            if (!errorCode.Contains("errorCodes"))
                return errorCode;

            // A payload with exactly one code, such as {"errorCodes":"123"}, matches and is cut
            // down to that fragment. A list such as {"errorCodes":"101,102"} does not match, so
            // the whole text goes through the stripping below and ends as "101,102".
            Regex regex = new Regex("{\"errorCodes\":\"[\\d]+\"}");
            Match match = regex.Match(errorCode);
            if (match.Success)
                errorCode = match.Value;

            errorCode = errorCode.Replace("errorCodes", "");
            errorCode = errorCode.Replace("\"", "");
            errorCode = errorCode.Replace("}", "");
            errorCode = errorCode.Replace("{", "");
            errorCode = errorCode.Replace(":", "");

            errorCode = errorCode.Trim().TrimEnd(',');


            XmlDocument doc = new XmlDocument();
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "APIErrorCodesList.xml";
            doc.Load(filePath);
            // Each code is compared with the exact inner text of every table cell, and the first
            // match wins.
            var nodes = doc.DocumentElement.SelectNodes("//tr/td");
            string[] errorCodes = errorCode.Split(',');
            int i = 1;
            StringBuilder sb = new StringBuilder();
            foreach (var item in errorCodes)
            {
                XmlNode xn = null;
                foreach (XmlNode x in nodes)
                {
                    if (x.InnerText == item)
                    {
                        xn = x;
                        break;
                    }
                }

                XmlNode parentNode = null;
                if (xn != null)
                {
                    parentNode = xn.ParentNode;
                    // The text of the matched row, minus the code, becomes a numbered line. The
                    // counter advances only for codes that are found, so the numbering has no
                    // gaps.
                    sb.AppendLine(i++.ToString() + " " + parentNode.InnerText.Replace(item, ""));
                }
                else
                {
                    sb.Append("Error code not found in error code file.");
                }
            }

            return sb.ToString();
        }
    }

}
