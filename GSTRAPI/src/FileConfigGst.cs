/*
 * Supplies the same IFileConfigGst settings from appSettings through ConfigurationManager, reading
 * each value on every access. Two lookup styles coexist. Most properties index AppSettings
 * directly with a key held in a private field or a literal and return null when the setting is
 * absent. GetHSNDetail, UserIdForHSNDetail, PasswordForHSNDetail, GetEWayBill and
 * PublicIPAddressUrl go through Get and throw ConfigurationErrorsException instead. baseUrl
 * appends a missing trailing '/'.
 */
using Common;
using GSTRAPI.Interface;
using System;
using System.Configuration;

namespace GSTRAPI
{
    public class FileConfigGst : IFileConfigGst
    {
        #region Properties

        public string baseUrl
        {
            get
            {
                string aBaseUrl = System.Configuration.ConfigurationManager.AppSettings[BASE_URL];
                // BaseUrl must be present, because AppSettings returns null for a missing key and
                // EndsWith on null throws NullReferenceException.
                if (!aBaseUrl.EndsWith("/"))
                {
                    aBaseUrl = aBaseUrl + "/";
                }
                return aBaseUrl;
            }
        }

        public string Authentication
        {
            get
            {
                // Returns null rather than throwing when the key is absent, and a null joined to
                // the base URL leaves just the base URL.
                return System.Configuration.ConfigurationManager.AppSettings[AUTHENTICATION];
            }
        }

        public string AuthenticationEWayBill
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[AUTHENTICATION_EWAY_BILL];
            }
        }

        public string EWayBillAuthenticationEmail
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[EWAY_BILL_AUTHENTICATION_EMAIL];
            }
        }

        public string APIKey
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[API_KEY];
            }
        }

        public string SecretKey
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[SECRET_KEY];
            }
        }

        public string GenerateOTP
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[GENERATE_OTP];
            }
        }

        public string VerifyOTP
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[VERIFY_OTP];
            }
        }

        public string UploadGSTR1
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[UPLOAD_GSTR1];
            }
        }

        public string EWayBill
        {
            get
            {
                // Reads the "eWayBill" entry through EWAY_BILL, whose casing differs from the
                // property name.
                return System.Configuration.ConfigurationManager.AppSettings[EWAY_BILL];
            }
        }

        public string CancelEWayBill
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[CANCEL_EWAY_BILL];
            }
        }

        public string FileGSTR1
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[FILE_GSTR1];
            }
        }

        public string ResetGSTR1
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[RESET_GSTR1];
            }
        }

        public string GSTRStatus
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[GSTR_STATUS];
            }
        }

        public string ProceedToFileGSTR1
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[PROCEED_TO_FILE_GSTR1];
            }
        }

        public string UploadGSTR3B
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[UPLOAD_GSTR3B];
            }
        }

        public string FileGSTR3B
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[FILE_GSTR3B];
            }
        }

        public string ResetGSTR3B
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[RESET_GSTR3B];
            }
        }

        public string ProceedToFileGSTR3B
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[PROCEED_TO_FILE_GSTR3B];
            }
        }

        public string GSTSearch
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings[GST_SEARCH];
            }
        }

        public string AccessTokenFynamics
        {
            get
            {
                // Property and key differ: this reads "AccessTokenFyn".
                return System.Configuration.ConfigurationManager.AppSettings[ACCESS_TOKEN_FYN];
            }
        }

        public string APIKeyFyn
        {
            get
            {
                // Uses a literal key instead of a field and returns null if the entry is unset.
                return System.Configuration.ConfigurationManager.AppSettings["APIKeyFyn"];
            }
        }

        public string SecretKeyFyn
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["SecretKeyFyn"];
            }
        }

        public string BaseURLFynamics
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["BaseURLFynamics"];
            }
        }
        public string GetHSNDetail
        {
            get
            {
                return Get("getHSNDetail");
            }
        }
        /// <summary>
        /// Unlike the direct AppSettings reads, a missing key here throws
        /// ConfigurationErrorsException naming that key.
        /// </summary>
        private string Get(string key) =>
            System.Configuration.ConfigurationManager.AppSettings[key] ?? throw new ConfigurationErrorsException("Missing key: " + key);

        public string UserIdForHSNDetail
        {
            get
            {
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
        #endregion Properties

        #region Variables

        /// <summary>
        /// Key names read by the properties above; changing one changes which appSettings entry
        /// that property reads.
        /// </summary>
        private string BASE_URL = "BaseUrl";
        private string AUTHENTICATION = "Authentication";
        private string AUTHENTICATION_EWAY_BILL = "AuthenticationEWayBill";
        private string GSP_USER_NAME = "GSPUserName";
        private string GSP_PASSWORD = "GSPPassword";
        private string EWAY_BILL_AUTHENTICATION_EMAIL = "EWayBillAuthenticationEmail";
        private string API_KEY = "APIKey";
        private string SECRET_KEY = "SecretKey";
        private string GENERATE_OTP = "GenerateOTP";
        private string VERIFY_OTP = "VerifyOTP";
        private string UPLOAD_GSTR1 = "UploadGSTR1";
        private string EWAY_BILL = "eWayBill";
        private string CANCEL_EWAY_BILL = "CancelEWayBill";
        private string FILE_GSTR1 = "FileGSTR1";
        private string RESET_GSTR1 = "ResetGSTR1";
        private string PROCEED_TO_FILE_GSTR1 = "ProceedToFileGSTR1";
        private string GSTR_STATUS = "GSTRStatus";
        private string UPLOAD_GSTR3B = "UploadGSTR3B";
        private string FILE_GSTR3B = "FileGSTR3B";
        private string RESET_GSTR3B = "ResetGSTR3B";
        private string PROCEED_TO_FILE_GSTR3B = "ProceedToFileGSTR3B";
        private string GST_SEARCH = "GSTSearch";
        private string ACCESS_TOKEN_FYN = "AccessTokenFyn";
        #endregion Variables
    } //FileConfigGst
}
