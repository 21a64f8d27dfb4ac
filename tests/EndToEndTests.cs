/*
 * Starts the Python device stub, reads the port name it prints as its first output line, and
 * drives a real SerialConnection and DevicePolling against it. Event handlers record what the
 * connection raises. Each poll's response frame reaches the test thread through a blocking
 * collection. The stub is killed in the finally block whether or not the assertions pass.
 */
using Communication.Frames;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Communication.Tests
{
    /// <summary>
    /// Drives the real connection against stubs/device.py on a pty; run under stubs/run.
    /// </summary>
    public class EndToEndTests
    {
        /// <summary>
        /// Waits up to five seconds for the handler to queue the reply, so a silent device fails
        /// the test instead of hanging it.
        /// </summary>
        private static ResponseFrame PollOnce(DevicePolling polling, BlockingCollection<ResponseFrame> frames)
        {
            polling.Poll();
            Assert.True(frames.TryTake(out var frame, TimeSpan.FromSeconds(5)), "no response frame");
            return frame;
        }

        [Fact]
        public void PollsTheBoardAndSwitchesItsLed()
        {
            var script = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/device.py");
            var device = Process.Start(new ProcessStartInfo("python3", script) { RedirectStandardOutput = true });
            try
            {
                var port = device.StandardOutput.ReadLine();
                var connection = new SerialConnection();
                var polling = new DevicePolling(connection);
                var frames = new BlockingCollection<ResponseFrame>();
                string openedPort = null;
                var closed = false;
                var countsRaised = false;
                connection.ConnectionOpened += name => openedPort = name;
                connection.ConnectionClosed += () => closed = true;
                // The method group adds each received frame to the queue that PollOnce takes from.
                connection.ResponseFrameReceived += frames.Add;
                connection.UpdateFramesCounts += (sent, received, crcErrors) => countsRaised = true;

                connection.Open(port);
                Assert.Equal(port, openedPort);

                Assert.False(PollOnce(polling, frames).LedState);
                polling.SetLedState(true);
                Assert.True(PollOnce(polling, frames).LedState);
                // Requesting on twice and then off must leave the next poll reporting the LED off.
                polling.SetLedState(true);
                polling.SetLedState(false);
                Assert.False(PollOnce(polling, frames).LedState);

                Assert.Equal(3, connection.SentFrames);
                Assert.Equal(3, connection.ReceivedFrames);
                Assert.Equal(0, connection.CrcErrors);
                Assert.True(countsRaised);

                connection.Close();
                Assert.True(closed);
            }
            finally
            {
                // WaitForExit after Kill ensures the stub has ended before the test returns.
                device.Kill();
                device.WaitForExit();
            }
        }
    }
}
