/*
 * Plain data classes for a nested record. GSTUserModel holds one PRADR entry and an adadr array,
 * and each of those wraps a single Address whose fields are all strings.
 */
using Common;
using System.Xml.Serialization;

namespace QuaraLix
{
    public class GSTUserModel
    {
        public string tradeNam { get; set; }
        public Pradr PRADR { get; set; }
        /// <summary>
        /// Because this is an array, a record may carry several of these entries, each with its own
        /// addr.
        /// </summary>
        public Adadr[] adadr { get; set; }

        public string sts { get; set; }
        public string stj { get; set; }
    }

    public class Adadr
    {
        public Address addr { get; set; }
    }

    public class Pradr
    {
        public Address addr { get; set; }
    }

    public class Address
    {
        public string bnm { get; set; }

        public string st { get; set; }

        public string loc { get; set; }

        public string bno { get; set; }

        public string dst { get; set; }

        public string pncd { get; set; }

        public string flno { get; set; }

        public string State { get; set; }
        public string Street { get; set; }
        public string stcd { get; set; }
    }
}
