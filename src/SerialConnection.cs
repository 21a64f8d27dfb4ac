/*
 * Drives a serial port at 57600 baud, 8N1. Requests are formatted and written under a lock, while
 * incoming bytes slide one at a time into an 11-byte window that ResponseParser tests after each
 * byte. Decoded frames and counter updates are raised as events.
 */
using Communication.Frames;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace Communication
{
    public class SerialConnection
    {
        public delegate void ConnectionOpenedHandler(string portName);
        public delegate void ResponseFrameReceivedHandler(ResponseFrame receivedFrame);
        public delegate void UpdateFramesCountsHandler(int sentFrames, int receivedFrames, int crcErrors);

        public event ConnectionOpenedHandler ConnectionOpened;
        public event Action ConnectionClosed;
        public event ResponseFrameReceivedHandler ResponseFrameReceived;
        public event UpdateFramesCountsHandler UpdateFramesCounts;

        public int SentFrames { get; private set; } = 0;
        /// <summary>
        /// These counts live in the parser, and neither Close nor Open resets them.
        /// </summary>
        public int ReceivedFrames { get => responseParser.ReceivedFrames; }
        public int CrcErrors { get => responseParser.CrcErrors; }
        public bool IsOpened { get => serial.IsOpen; }

        private SerialPort serial;
        private ResponseParser responseParser;
        private RequestFormatter requestFormatter;
        private byte[] buffer;
        private object serialLock = new object();

        public SerialConnection()
        {
            // Sized to one response frame, so it holds the last 11 bytes received, with zeros
            // until that many have arrived.
            buffer = new byte[ResponseFrame.Length];
            responseParser = new ResponseParser();
            requestFormatter = new RequestFormatter();
            serial = new SerialPort()
            {
                BaudRate = 57600,
                DtrEnable = true,
                RtsEnable = true,
                DataBits = 8,
                StopBits = StopBits.One,
                Handshake = Handshake.None,
                Parity = Parity.None,
            };
        }

        private void Serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int count = serial.BytesToRead;

            // Only the bytes already waiting are read. Each byte shifts the window and triggers a
            // parse, so a frame is detected as soon as its last byte arrives, wherever it starts
            // in the stream.
            for (int c = 0; c < count; c++)
            {
                var b = (byte)serial.ReadByte();

                buffer.Push(b);

                var frame = responseParser.Parse(buffer);

                if (frame != null)
                    ResponseFrameReceived?.Invoke(frame);

                // Counts are raised after every byte, not only after complete frames.
                UpdateFramesCounts?.Invoke(SentFrames, ReceivedFrames, CrcErrors);
            }
        }

        public void SendRequest(RequestFrame requestFrame)
        {
            // The lock keeps concurrent frame writes and SentFrames increments from interleaving.
            lock (serialLock)
            {
                var data = requestFormatter.GetData(requestFrame);

                serial.Write(data, 0, data.Length);
                SentFrames++;
                UpdateFramesCounts?.Invoke(SentFrames, ReceivedFrames, CrcErrors);
            }
        }

        public void Open(string portName)
        {
            serial.PortName = portName;
            serial.Open();

            // The handler is attached only after the port opens. Close detaches it with a new but
            // equal delegate, which works because delegate equality compares target and method.
            serial.DataReceived += new SerialDataReceivedEventHandler(Serial_DataReceived);
            ConnectionOpened?.Invoke(portName);
        }

        public List<string> GetPorts()
        {
            var ports = SerialPort.GetPortNames().ToList();
            ports.Sort();
            return ports;
        }

        public void Close()
        {
            if (serial.IsOpen)
            {
                serial.DataReceived -= new SerialDataReceivedEventHandler(Serial_DataReceived);
                serial.Close();
                ConnectionClosed?.Invoke();
            }
        }
    }
}
