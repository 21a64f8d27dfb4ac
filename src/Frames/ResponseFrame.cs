/*
 * Decoded device time and LED state; Length sizes the receive window and fixes where the parser
 * looks for the end marker.
 */
namespace Communication.Frames
{
    public class ResponseFrame
    {
        public static readonly int Length = 11;

        public int CurrentTime { get; private set; }
        public bool LedState { get; private set; }

        public ResponseFrame(int currentTime, bool ledState)
        {
            CurrentTime = currentTime;
            LedState = ledState;
        }
    }
}
