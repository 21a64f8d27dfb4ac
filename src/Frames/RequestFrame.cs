/*
 * A command plus one data byte, read-only from outside once constructed.
 */
namespace Communication.Frames
{
    public class RequestFrame
    {
        /// <summary>
        /// Byte count of the encoded frame, used by RequestFormatter to size its array.
        /// </summary>
        public static readonly int Length = 9;

        public Command Command { get; private set; }
        public byte Data { get; private set; }

        public RequestFrame(Command command, byte data)
        {
            Command = command;
            Data = data;
        }

        public override string ToString()
        {
            return $"Command: {Data}";
        }
    }
}
