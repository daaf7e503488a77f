using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace SBO.AddonLogic.Control
{
    /// <summary>
    /// Tells the companion add-on Elderix.Addon about events of this add-on, one text line per event through its
    /// local named pipe "Elderix.Addon". Without a listening companion nothing is sent.
    /// </summary>
    public static class ElderixExternalEventSender
    {
        private const string PipeName = "Elderix.Addon";
        private const int ConnectTimeoutMilliseconds = 500;

        /// <summary>
        /// Reports that a form was loaded from XML. Sent in the background, so it never delays or breaks the form load.
        /// </summary>
        public static void InformEventToElderixAddonLoad(int appId, string formUid, string sboUser, string windowsUser)
        {
            Send(string.Join("\t", "AddonLoad", appId, formUid, sboUser, windowsUser));
        }

        private static void Send(string line)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    using (var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                    {
                        pipe.Connect(ConnectTimeoutMilliseconds);
                        using (var writer = new StreamWriter(pipe))
                        {
                            writer.WriteLine(line);
                        }
                    }
                }
                catch (Exception)
                {
                    // No companion listening (or no named pipes on this system): the event is dropped.
                }
            });
        }
    }
}
