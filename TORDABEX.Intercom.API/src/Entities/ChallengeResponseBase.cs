/*
 * Receives the challenge string from a JSON reply under the key challenge and keeps it exactly as
 * sent.
 */
namespace TORDABEX.Intercom.API.Entities
{
    using Newtonsoft.Json;

    [System.SerializableAttribute()]
    public class ChallengeResponseBase
    {
        private string _challenge;

        [JsonProperty("challenge")]
        public string Challenge
        {
            get { return this._challenge; }
            set { this._challenge = value; }
        }        
    }

}
