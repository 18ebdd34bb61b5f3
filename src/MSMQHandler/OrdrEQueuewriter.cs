using System;
using System.IO;
using System.Messaging;
using LORVETRO.GenericBL;

namespace MSMQHandler
{
    /// <summary>
    /// Writes byte messages to one message queue (a path such as localhost\private$\name) in the
    /// MessageFormat it was made with.
    /// </summary>
    public class OrdrEQueuewriter
    {
        private readonly string strQueuePath;
        private readonly MessageFormat eMessageFormat;
        private readonly MessageQueue mqWriter;

        public OrdrEQueuewriter(string strQueuePath, MessageFormat eMessageFormat)
        {
            this.strQueuePath = strQueuePath;
            this.eMessageFormat = eMessageFormat;
            mqWriter = new MessageQueue(strQueuePath);
        }

        /// <summary>
        /// Sends the bytes as one message; true when the queue took it, false (logged) otherwise.
        /// </summary>
        public bool WriteMessage(byte[] bapData)
        {
            try
            {
                Message objMessage = new Message();
                if (eMessageFormat == MessageFormat.Binary)
                {
                    objMessage.Formatter = new BinaryMessageFormatter();
                    objMessage.Body = bapData;
                }
                else
                {
                    objMessage.BodyStream = new MemoryStream(bapData);
                }
                mqWriter.Send(objMessage);
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("OrdrEQueuewriter.cs", "WriteMessage", "Queue " + strQueuePath + " : " + ex.ToString());
                return false;
            }
        }
    }
}
