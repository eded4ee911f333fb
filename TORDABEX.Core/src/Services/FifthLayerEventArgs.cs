/*
 * Event arguments naming a snippet and a precondition, with JSON input turned into a Generic tree.
 */
using System;
using TORDABEX.Core.Entities.Detached;
using TORDABEX.Core.Entities;
using TORDABEX.Common.Entities;

namespace TORDABEX.Services
{
    public class FifthLayerEventArgs : EventArgs
    {
        internal readonly Generic _input;
        internal readonly string _snippetname;
        internal readonly string _precondition;
        public FifthLayerEventArgs (string precondition, string snippetname, string jsoninput)
        {
            // Parsing happens once here, so every handler reading Input shares the same parsed
            // object rather than the raw string.
            _input = Generic.FromJson(jsoninput);
            _snippetname = snippetname;
            _precondition = precondition;
        }
        public Generic Input { get { return _input; } }
        public string SnippetName { get { return _snippetname; } }
        public string Precondition { get { return _precondition; } }
    }
}
