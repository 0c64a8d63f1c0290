// Stand-in for the desktop mail client that SdlMapiEmail hands messages to through Simple MAPI,
// which this machine lacks: each message, with its recipients, the paths of its attachments and
// its body, is written as a file in the outbox folder that OutboxFolder names ($MAPI_OUTBOX,
// default: the folder outbox in the system's temporary folder). Linked into SdlBase.
using System;
using System.IO;

namespace SdlBase
{
    /// <summary>Hands a message to the desktop mail client, which sends it.</summary>
    public class SdlMapiEmail
    {
        public static string OutboxFolder { get; set; } = Environment.GetEnvironmentVariable("MAPI_OUTBOX") ?? Path.Combine(Path.GetTempPath(), "outbox");

        /// <summary>Sends pBody to pTo, copied to pCc and pBcc (either may be null), with the files pAttachments.</summary>
        public void sendClient(string pBody, string[] pTo, string[] pCc, string[] pBcc, string[] pAttachments)
        {
            Directory.CreateDirectory(OutboxFolder);
            File.WriteAllText(Path.Combine(OutboxFolder, Guid.NewGuid() + ".txt"),
                "To: " + join(pTo) + "\nCc: " + join(pCc) + "\nBcc: " + join(pBcc) + "\nAttachments: " + join(pAttachments) + "\n\n" + pBody);
        }

        private static string join(string[] pValues)
        {
            return pValues == null ? "" : string.Join("; ", pValues);
        }
    }
}
