/*
 * Checks whether a distributor URL answers through SpAgent and returns a pass or fail result with
 * localized messages for the user. On failure it reports the URL and points to documentation or
 * support, and on success it confirms the connection and reminds the user to save.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Ac.Mui;
using Sp.Agent;

namespace Dalsara.plus4revitDock16.Models.NLM
{
    class DistributorDiagnosticsHelper
    {
        public static DiagnosticsResult GetDiagnosticsInformation(Uri url)
        {
            List<string> messages = new List<string>();
            bool isUpcAlive = false;
            try
            {
                // A SocketException counts as unreachable, while other exceptions reach the
                // caller.
                isUpcAlive = SpAgent.Distributors.CanConnect(url);
            }
            catch (SocketException)
            {
            }
            if (!isUpcAlive)
            {
                // The URL fills the {0} placeholder of the message.
                string msg = string.Format(Localization.GetString("messageCouldNotConnectToUrl", "Could not connect to {0}."), url);
                messages.Add(msg);
                messages.Add(Localization.GetString("messageReferToDocumentation", "Refer to TOOLS 4 BIM Dock documentation or contact support."));

                return new DiagnosticsResult(false, messages);
            }

            string version = SpAgent.Distributors.ServiceVersion(url);
            messages.Add(Localization.GetString("messageConnectionEstablished", "Connection was established successfully."));
            // The leading "\n" combines with the join separator in GetAllMessagesAsString to leave
            // an empty line before this message and the next.
            messages.Add("\n" + Localization.GetString("messageInstallationInStoreTab", "All activated products are located in TOOLS 4 BIM Dock → \"My Tools\" tab."));
            messages.Add("\n" + Localization.GetString("messagePleaseSaveInOrderToPreserve", "Note: Don't forget to click \"Save\" to remain connected."));

            return new DiagnosticsResult(true, messages);
        }
    }

    /// <summary>
    /// Holds the outcome and messages, whose properties can be set only through the constructor.
    /// </summary>
    class DiagnosticsResult
    {
        public bool AllVerificationsPassed { get; private set; }

        public IEnumerable<string> Messages { get; private set; }

        public DiagnosticsResult(bool allVerificationsPassed, IEnumerable<string> messages)
        {
            AllVerificationsPassed = allVerificationsPassed;
            Messages = messages;
        }

        /// <summary>
        /// Messages ["a", "b"] give "a", a newline, then "b".
        /// </summary>
        public string GetAllMessagesAsString()
        {
            return String.Join(Environment.NewLine, Messages);
        }
    }
}
