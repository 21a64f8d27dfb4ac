/*
 * Console tool that lists serial ports, opens the port given as its one argument and prints
 * connection events and frame counts. It polls the device every 500 ms on a timer while reading
 * on, off and quit from standard input. The timer and the input loop share one DevicePolling, and
 * shutdown stops the timer before closing the connection.
 */
using Communication;
using System;
using System.Threading;

namespace DeviceMonitor
{
    public static class Program
    {
        /// <summary>
        /// Guards lastCounts so the compare and store in the counts handler happen as one step if
        /// the event is raised from several threads.
        /// </summary>
        private static readonly object printLock = new object();
        private static string lastCounts;

        public static int Main(string[] args)
        {
            var connection = new SerialConnection();
            Console.WriteLine("Ports: " + string.Join(", ", connection.GetPorts()));

            if (args.Length == 0)
            {
                Console.WriteLine("Usage: DeviceMonitor PORT");
                return 0;
            }

            var polling = new DevicePolling(connection);
            connection.ConnectionOpened += port => Console.WriteLine($"Opened {port}");
            connection.ConnectionClosed += () => Console.WriteLine("Closed");
            connection.ResponseFrameReceived += frame =>
                Console.WriteLine($"Board time {frame.CurrentTime} ms, LED {(frame.LedState ? "on" : "off")}");
            connection.UpdateFramesCounts += (sent, received, crcErrors) =>
            {
                lock (printLock)
                {
                    var counts = $"Sent {sent}, received {received}, CRC errors {crcErrors}";
                    // Prints only when a count changed, so a steady link adds no line per poll.
                    if (counts != lastCounts)
                        Console.WriteLine(counts);
                    lastCounts = counts;
                }
            };

            try
            {
                connection.Open(args[0]);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }

            // Due time 0 runs the first poll at once, then every 500 ms.
            var timer = new Timer(_ => polling.Poll(), null, 0, 500);
            string line;
            // ReadLine returns null at end of input, which ends the loop just as quit does.
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                if (line == "on")
                    polling.SetLedState(true);
                else if (line == "off")
                    polling.SetLedState(false);
                else
                    Console.WriteLine("Commands: on, off, quit");
            }

            // Waits for a running Poll to finish, so none writes to the closed port.
            var stopped = new ManualResetEvent(false);
            timer.Dispose(stopped);
            stopped.WaitOne();
            connection.Close();
            return 0;
        }
    }
}
