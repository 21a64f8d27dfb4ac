/*
 * Builds the 9-byte request frame: '#' at 0, the two code characters at 1–2, '$' at 3, the data
 * byte at 4, '$' at 5, a big-endian CRC16 at 6–7 and '%' at 8.
 */
using Communication.Frames;

namespace Communication
{
    public class RequestFormatter
    {
        public byte[] GetData(RequestFrame request)
        {
            var data = new byte[RequestFrame.Length];

            data[0] = (byte)'#';
            data[data.Length - 1] = (byte)'%';
            data[3] = (byte)'$';
            data[data.Length - 4] = (byte)'$';

            var key = CommandExtensions.GetCode(request.Command).Code;
            data[1] = (byte)key[0];
            data[2] = (byte)key[1];

            data[4] = request.Data;

            AddCrc(data);

            return data;
        }

        private void AddCrc(byte[] data)
        {
            // The CRC slots are zeroed before computing, so the checksum covers the frame with
            // zero placeholders, the same way ResponseParser checks replies.
            data[data.Length - 3] = 0;
            data[data.Length - 2] = 0;

            var crc = CRC16.Get(data);
            data[data.Length - 3] = (byte)(crc >> 8);
            data[data.Length - 2] = (byte)crc;
        }
    }
}
