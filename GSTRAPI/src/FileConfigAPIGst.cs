/*
 * Supplies endpoint paths, credentials and URLs from an IConfiguration instance, reading each
 * value on every property access instead of caching it. All values go through Get, which throws
 * when a key is absent, so a missing setting surfaces when its property is first read, not at
 * construction. baseUrl is the only value changed: it always ends with '/', so callers can append
 * relative paths directly.
 */
using Common;
using GSTRAPI.Interface;
using System;
using Microsoft.Extensions.Configuration; 

namespace GSTRAPI
{
    public class FileConfigAPIGst : IFileConfigGst
    {
        private readonly IConfiguration _config;

        public FileConfigAPIGst(IConfiguration config)
        {
            _config = config;
        }

        /// <summary>
        /// A null key is looked up as "". Example: with no APIKey entry, Get("APIKey") throws
        /// "Missing key1: APIKey".
        /// </summary>
        private string Get(string key) =>
           _config[key ?? ""] ?? throw new Exception("Missing key1: " + key);

        public string baseUrl
        {
            get
            {
                string aBaseUrl = Get("BaseUrl");
                if (!aBaseUrl.EndsWith("/"))
                {
                    return aBaseUrl + "/";
                }
                return aBaseUrl;                
            }
        }

        public string Authentication
        {
            get
            {
                // The authentication classes replace "{gstin}" in this path, and
                // AuthenticationAPIMaster appends query fields to it.
                return Get("Authentication");
            }
        }

        public string AuthenticationEWayBill
        {
            get
            {
                return Get("AuthenticationEWayBill");
            }
        }

        public string EWayBillAuthenticationEmail
        {
            get
            {
                return Get("EWayBillAuthenticationEmail");
            }
        }

        public string APIKey
        {
            get
            {
                // Sent by the authentication classes as the clientId or x-api-key header.
                return Get("APIKey");
            }
        }

        public string SecretKey
        {
            get
            {
                return Get("SecretKey");
            }
        }

        public string GenerateOTP
        {
            get
            {
                return Get("GenerateOTP");
            }
        }

        public string VerifyOTP
        {
            get
            {
                return Get("VerifyOTP");
            }
        }

        public string UploadGSTR1
        {
            get
            {
                return Get("UploadGSTR1");
            }
        }

        public string EWayBill
        {
            get
            {
                return Get("EWayBill");
            }
        }

        public string CancelEWayBill
        {
            get
            {
                return Get("CancelEWayBill");
            }
        }

        public string FileGSTR1
        {
            get
            {
                return Get("FileGSTR1");
            }
        }

        public string ResetGSTR1
        {
            get
            {
                return Get("ResetGSTR1");
            }
        }

        public string ProceedToFileGSTR1
        {
            get
            {
                return Get("ProceedToFileGSTR1");
            }
        }

        public string GSTRStatus
        {
            get
            {
                return Get("GSTRStatus");
            }
        }

        public string UploadGSTR3B
        {
            get
            {
                return Get("UploadGSTR3B");
            }
        }

        public string FileGSTR3B
        {
            get
            {
                return Get("FileGSTR3B");
            }
        }

        public string ResetGSTR3B
        {
            get
            {
                return Get("ResetGSTR3B");
            }
        }

        public string ProceedToFileGSTR3B
        {
            get
            {
                return Get("ProceedToFileGSTR3B");
            }
        }

        public string GSTSearch
        {
            get
            {
                return Get("GSTSearch");
            }
        }
        public string AccessTokenFynamics 
        {
            get
            {
                // The property name and the key differ: this reads the "AccessTokenFyn" setting.
                return Get("AccessTokenFyn");
            }
        }
        public string APIKeyFyn
        {
            get
            {
                return Get("APIKeyFyn");
            }
        }

        public string SecretKeyFyn
        {
            get
            {
                return Get("SecretKeyFyn");
            }
        }

        public string BaseURLFynamics
        {
            get
            {
                return Get("BaseURLFynamics");
            }
        }

        public string UserIdForHSNDetail 
        {
            get 
            {
                // Key casing differs from the property name; IConfiguration lookups ignore case.
                return Get("UserIDForHSNDetail");
            }
        }

        public string PasswordForHSNDetail
        {
            get
            {
                return Get("PasswordForHSNDetail");
            }
        }

        public string GetHSNDetail
        {
            get
            {
                // Reads "getHSNDetail", with a lowercase first letter, which matches regardless
                // because lookups ignore case.
                return Get("getHSNDetail");
            }
        }

        public string GetEWayBill 
        {
            get 
            {
                return Get("getEWayBill");
            }
        }

        public string PublicIPAddressUrl
        {
            get
            {
                return Get("PublicIPAddressUrl");
            }
        }

    }
}
