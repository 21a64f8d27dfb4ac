namespace Communication
{
    /// <summary>
    /// CRC-16/MODBUS: reflected polynomial 0xA001, initial value 0xFFFF, no final xor.
    /// </summary>
    public static class CRC16
    {
        public static ushort Get(byte[] data)
        {
            var crc = (ushort)0xFFFF;

            foreach (var b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 1) != 0)
                        crc = (ushort)(crc >> 1 ^ 0xA001);
                    else
                        crc >>= 1;
                }
            }

            return crc;
        }
    }
}
