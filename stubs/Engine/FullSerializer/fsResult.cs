// Stand-in for FullSerializer's fsResult (namespace FullSerializer): whether a (de)serialization failed, and its
// warning and error messages.
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public struct fsResult
    {
        bool failed;
        List<string> messages;

        internal static fsResult Success(List<string> warnings)
        {
            fsResult result = new fsResult();
            result.messages = warnings;
            return result;
        }

        internal static fsResult Fail(List<string> warnings, string error)
        {
            fsResult result = new fsResult();
            result.failed = true;
            result.messages = new List<string>(warnings);
            result.messages.Add(error);
            return result;
        }

        public bool Failed { get { return failed; } }

        public bool Succeeded { get { return !failed; } }

        /// <summary>True when messages were recorded on a run that did not fail.</summary>
        public bool HasWarnings { get { return !failed && messages != null && messages.Count > 0; } }

        public string FormattedMessages
        {
            get { return messages == null ? string.Empty : string.Join(",\n", messages); }
        }

        /// <summary>Throws when the run failed or left warnings.</summary>
        public void AssertSuccessWithoutWarnings()
        {
            if (failed || HasWarnings)
            {
                throw new Exception(FormattedMessages);
            }
        }
    }
}
