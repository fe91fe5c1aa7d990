// Stand-in for the WhatsappSender library (WhatsApp through Meta, not reachable): each message is written
// as a JSON file to an outbox folder, with the document it carries copied beside it. The access token is
// kept in a file in the same folder.
using System.Text.Json;

namespace WhatsappSender
{
    public class WhatsAppServiceUsingMeta
    {
        /// <summary>The folder that holds the outbox and the token file.</summary>
        public static string LocalFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WhatsappSender");

        private static string OutboxFolder => Path.Combine(LocalFolder, "Outbox");
        private static string TokenFile => Path.Combine(LocalFolder, "token.txt");

        public WhatsAppServiceUsingMeta()
        {
        }

        /// <summary>The flag marks the instance used to keep the access token current.</summary>
        public WhatsAppServiceUsingMeta(bool forToken)
        {
        }

        public Task<bool> SendWhatsAppOTPAsync(string mobileNumber, string secret, List<string> parameters)
        {
            return WriteAsync(new { to = mobileNumber, template = "otp", parameters });
        }

        public Task<bool> SendWhatsAppTemplateAsync(string mobileNumber, string accessToken, object payload)
        {
            return WriteAsync(new { to = mobileNumber, payload });
        }

        public Task<bool> SendWhatsAppDocumentTemplateAsync(string mobileNumber, string documentPath, List<string> bodyParameters, string templateName = null)
        {
            Directory.CreateDirectory(OutboxFolder);
            string document = Path.Combine(OutboxFolder, Guid.NewGuid().ToString("N") + Path.GetExtension(documentPath));
            File.Copy(documentPath, document);
            return WriteAsync(new { to = mobileNumber, template = templateName, parameters = bodyParameters, document });
        }

        public string GetTokenFromStore()
        {
            return File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : null;
        }

        public bool IsValidToken(string token)
        {
            return !string.IsNullOrEmpty(token);
        }

        public Task<string> RefreshtokenAsync(string token)
        {
            return Task.FromResult(Guid.NewGuid().ToString("N"));
        }

        public async Task UploadWhatsAppTokenAsync(string token)
        {
            Directory.CreateDirectory(LocalFolder);
            await File.WriteAllTextAsync(TokenFile, token);
        }

        private static async Task<bool> WriteAsync(object message)
        {
            Directory.CreateDirectory(OutboxFolder);
            string file = Path.Combine(OutboxFolder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + ".json");
            await File.WriteAllTextAsync(file, JsonSerializer.Serialize(message));
            return true;
        }
    }
}
