/*
 * Tests an 11-byte window for a response frame with '#' at 0, '$' at 5 and 7, '%' at 10 and a
 * big-endian CRC16 at 8–9, then decodes the time and LED state. The counters record frames whose
 * markers match and, among those, CRC mismatches.
 */
using Communication.Frames;

namespace Communication
{
    public class ResponseParser
    {
        public int ReceivedFrames { get; private set; } = 0;
        public int CrcErrors { get; private set; } = 0;

        public ResponseFrame Parse(byte[] data)
        {
            if (ContainsValidFrame(data))
                return GetFrameFromBytes(data);
            else
                return null;
        }

        public bool ContainsValidFrame(byte[] data)
        {
            if (data[0] != '#')
                return false;

            if (data[ResponseFrame.Length - 1] != '%')
                return false;

            if (data[5] != '$' || data[7] != '$')
                return false;

            // Counted before the CRC check, so ReceivedFrames includes frames that then fail it.
            ReceivedFrames++;

            var expectedCrc = (ushort)(data[8] << 8 | data[9]);
            var crc = GetCrc(data);

            if (expectedCrc != crc)
            {
                CrcErrors++;
                return false;
            }

            return true;
        }

        private ushort GetCrc(byte[] data)
        {
            // Works on a copy so that zeroing the CRC bytes leaves the caller's window intact.
            var dataClone = (byte[])data.Clone();
            dataClone[8] = 0;
            dataClone[9] = 0;
            return CRC16.Get(dataClone);
        }

        public ResponseFrame GetFrameFromBytes(byte[] data)
        {
            // Bytes 1–4 form a big-endian time; for example 00 00 01 02 gives 258.
            var currentTime = data[1] << 24 | data[2] << 16 | data[3] << 8 | data[4];
            var ledState = data[6] != 0;

            return new ResponseFrame(currentTime, ledState);
        }
    }
}
