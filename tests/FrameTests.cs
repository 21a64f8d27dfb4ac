/*
 * Checks the frame layer. The CRC routine is tested against the CRC-16/MODBUS check value, and
 * request frames are compared byte for byte with a hand-built layout. The response parser gets a
 * valid frame and two corrupted copies. Expected CRCs come from CRC16.Get itself, so the layouts
 * are under test.
 */
using Communication.Frames;
using System.Text;
using Xunit;

namespace Communication.Tests
{
    public class FrameTests
    {
        [Fact]
        public void Crc16GivesModbusCheckValue()
        {
            Assert.Equal(0x4B37, CRC16.Get(Encoding.ASCII.GetBytes("123456789")));
        }

        [Theory]
        [InlineData(Command.GetDeviceState, 0, "GS")]
        [InlineData(Command.SetLedState, 1, "SL")]
        public void RequestFormatterWritesNineByteFrame(Command command, byte data, string code)
        {
            // Layout: '#', two command letters, '$', data byte, '$', two CRC bytes, '%'; the CRC
            // spans all nine bytes with the CRC bytes zero.
            var expected = new byte[] { (byte)'#', (byte)code[0], (byte)code[1], (byte)'$', data, (byte)'$', 0, 0, (byte)'%' };
            var crc = CRC16.Get(expected);
            expected[6] = (byte)(crc >> 8);
            expected[7] = (byte)crc;

            Assert.Equal(expected, new RequestFormatter().GetData(new RequestFrame(command, data)));
        }

        private static byte[] Response()
        {
            // The time is four big-endian bytes, so 0x0000012C reads as 300; then '$', LED byte,
            // '$', CRC high, CRC low, '%'.
            var data = new byte[] { (byte)'#', 0x00, 0x00, 0x01, 0x2C, (byte)'$', 1, (byte)'$', 0, 0, (byte)'%' };
            var crc = CRC16.Get(data);
            data[8] = (byte)(crc >> 8);
            data[9] = (byte)crc;
            return data;
        }

        [Fact]
        public void ResponseParserReadsValidFrame()
        {
            var parser = new ResponseParser();

            var frame = parser.Parse(Response());

            Assert.Equal(300, frame.CurrentTime);
            Assert.True(frame.LedState);
            Assert.Equal(1, parser.ReceivedFrames);
            Assert.Equal(0, parser.CrcErrors);
        }

        [Fact]
        public void ResponseParserRejectsBadMarkerAndBadCrc()
        {
            var parser = new ResponseParser();
            var badMarker = Response();
            // A broken marker is rejected uncounted, while a bad CRC still counts as received and
            // as a CRC error.
            badMarker[7] = (byte)'%';
            var badCrc = Response();
            badCrc[9] ^= 0xFF;

            Assert.Null(parser.Parse(badMarker));
            Assert.Equal(0, parser.ReceivedFrames);
            Assert.Null(parser.Parse(badCrc));
            Assert.Equal(1, parser.ReceivedFrames);
            Assert.Equal(1, parser.CrcErrors);
        }
    }
}
