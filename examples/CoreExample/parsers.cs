// Snippets for ParserInstance: GetMethod and SetMethod name the methods below. A configuration is
// kept as the JSON text of one site's cameras.
using System.Collections.Generic;
using TORDABEX.Common.Entities;
using TORDABEX.Core.Entities;

namespace CoreExample.Parsers
{
    [DeployableArchetype]
    public class Camera
    {
    }

    public static class JsonConfiguration
    {
        // "data" holds the repository file's text.
        public static Generic Get(Dictionary<string, object> input)
        {
            return Generic.FromJson((string)input["data"]);
        }

        // "value" holds the configuration to store; "data" returns the text to write.
        public static Generic Set(Dictionary<string, object> input)
        {
            return new Generic().Add("data", ((Generic)input["value"]).ToJson());
        }
    }
}
