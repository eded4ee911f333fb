/*
 * Opens or closes a door unit over HTTP in two posts to goform/apicmd. ApiCmdAsync first sends cmd
 * 0 with the user name. If the XML reply has ResCode "0", it sends cmd 1 with an MD5 auth code
 * made from the returned challenge, the remote PIN and the password, plus the returned IDCode and
 * the operation type. PostUrlEncodedAsync reads each XML reply into Configuration and returns null
 * when an exception occurs.
 */
namespace TORDABEX.Intercom.API.Intercom
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Serialization;    

    public class DoorSystem
    {
        #region HttpRequest        

        /// <summary>
        /// Static, so every instance sends through one client; what differs per instance goes only
        /// into the URL and form values of each call.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient();

        #endregion HttpRequest        

        #region Properties

        /// <summary>
        /// Target of XmlSerializer, which fills a property only when an XML element has the same
        /// name. ApiCmdAsync treats ResCode "0" as success.
        /// </summary>
        public class Configuration
        {
            public string ResCode { get; set; }
            public string RetMsg { get; set; }
            public string ChallengeCode { get; set; }
            public string IDCode { get; set; }
        }        

        /// <summary>
        /// The door unit's URL and credentials, each instance its own.
        /// </summary>
        private string _url;
        private string _username;
        private string _password;

        #endregion Properties        

        public DoorSystem(string url, string username, string password)
        {
            _url = url;
            _username = username;
            _password = password;
            // ServicePointManager is process-wide, so building any DoorSystem replaces the
            // certificate callback for all connections in the process.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = ServerCertificateCustomValidation;
        }

        /// <summary>
        /// Sends operation type "1"; Close sends "2". Both return false on any failed step.
        /// </summary>
        public Task<bool> Open(string remotePin)
        {
            return ApiCmdAsync(remotePin, "1");
        }

        public Task<bool> Close(string remotePin)
        {
            return ApiCmdAsync(remotePin, "2");
        }

        private async Task<bool> ApiCmdAsync(string remotePin, string optType)
        {
            var values = new Dictionary<string, string>
            {
                ["cmd"] = "0",
                ["user"] = _username,
            };
            // If this first reply is null or its ResCode is not "0", the method returns false
            // without making the second post.
            var response = await PostUrlEncodedAsync<Configuration>($"{_url}/goform/apicmd", values);
            if (response != null && response.ResCode == "0")
            {
                // Example: challenge "abc", PIN "1234" and password "pw" give the lowercase hex
                // MD5 of "abc:1234:pw".
                var inputValues = new Dictionary<string, string>
                {
                    ["cmd"] = "1",
                    ["user"] = _username,
                    ["authcode"] = MD5($"{response.ChallengeCode}:{remotePin}:{_password}"),
                    ["idcode"] = response.IDCode,
                    ["type"] = optType,
                };
                var apiCmdResponse = await PostUrlEncodedAsync<Configuration>($"{_url}/goform/apicmd", inputValues);
                // A null reply counts as failure, the same as any ResCode other than "0".
                return apiCmdResponse != null && apiCmdResponse.ResCode == "0";
            }
            return false;
        }

        private async Task<T> PostUrlEncodedAsync<T>(string url, Dictionary<string, string> values)
        {
            try
            {

                var content = new FormUrlEncodedContent(values);

                var response = await _client.PostAsync(url, content);

                var responseString = await response.Content.ReadAsStringAsync();

                var stream = await response.Content.ReadAsStreamAsync();
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                // DTDs are ignored and no resolver is set, so parsing does not load external
                // entities.
                using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                TORDABEX.Utils.Logger.LogException(this.GetType(), ex, false);
            }
            // Reached only after an exception has been logged; for Configuration this is null.
            return default(T);
        }

        #region PrivateHelperMethods

        private static bool ServerCertificateCustomValidation
                (object request,
                X509Certificate certificate,
                X509Chain chain,
                System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        private string MD5(string input)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(inputBytes);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }
                // X2 turns each byte into two uppercase hex digits, and the result is then
                // lowercased, so 0xAB becomes "ab" and the 16 hash bytes give 32 characters.
                return sb.ToString().ToLower();
            }
        }
        #endregion PrivateHelperMethods
    }
}
