/*
 * Picks the request each poll sends: a pending LED command set through SetLedState replaces the
 * periodic state query once and is then cleared. Both methods lock the same object, so a command
 * set between polls goes out on the next poll, and only the latest of several survives.
 */
using Communication.Frames;
using System.Diagnostics;

namespace Communication
{
    public class DevicePolling
    {
        private SerialConnection serialConnection;
        private RequestFrame getStatus;
        private RequestFrame setState;
        private readonly object sync = new object();

        public DevicePolling(SerialConnection serialConnection)
        {
            this.serialConnection = serialConnection;
            getStatus = new RequestFrame(Command.GetDeviceState, 0x00);
        }

        public void Poll()
        {
            lock (sync)
            {
                var request = getStatus;

                if (setState != null)
                    request = setState;

                if (request.Command == Command.SetLedState)
                    Debug.WriteLine(request.ToString());

                serialConnection.SendRequest(request);
                // Cleared after sending so that later polls fall back to the state query.
                setState = null;
            }
        }

        public void SetLedState(bool on)
        {
            lock (sync)
            {
                var data = (byte)(on ? 1 : 0);
                setState = new RequestFrame(Command.SetLedState, data);
            }
        }
    }
}
