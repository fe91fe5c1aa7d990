/*
 * Holds read-only settings: the GST base URL and the endpoint for each step of the GSTR-1,
 * GSTR-3B, e-way bill, GST search and HSN detail calls, together with keys, secrets, tokens and
 * credentials. Every member has only a getter, so implementations choose where the values come
 * from and callers cannot change them.
 */
namespace GSTRAPI
{
    public interface IFileConfigGst
    {
        string baseUrl { get; }
        string Authentication { get; }
        string AuthenticationEWayBill { get; }
        string GenerateOTP { get; }
        string VerifyOTP { get; }
        string UploadGSTR1 { get; }
        string FileGSTR1 { get; }
        string ResetGSTR1 { get; }
        string ProceedToFileGSTR1 { get; }
        string GSTRStatus { get; }
        string UploadGSTR3B { get; }
        string FileGSTR3B { get; }
        string ResetGSTR3B { get; }
        string ProceedToFileGSTR3B { get; }
        string EWayBill { get; }
        string CancelEWayBill { get; }

        string EWayBillAuthenticationEmail { get; }
        string APIKey { get; }
        string SecretKey { get; }
        string GSTSearch { get; }
        string APIKeyFyn { get; }
        string SecretKeyFyn { get; }

        string AccessTokenFynamics { get; }
        string BaseURLFynamics { get; }

        /// <summary>
        /// The HSN detail lookup has its own user ID and password, apart from the key and secret
        /// pairs above.
        /// </summary>
        string UserIdForHSNDetail { get; }
        string PasswordForHSNDetail { get; }
        string GetHSNDetail { get; }
        string GetEWayBill { get; }
        /// <summary>
        /// Address of the service that answers this machine's public IP address as plain text.
        /// </summary>
        string PublicIPAddressUrl { get; }
    }
}
