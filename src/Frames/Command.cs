/*
 * Lists the request commands, each tagged with the two-character code sent in frames.
 */
namespace Communication.Frames
{
    public enum Command
    {
        [CommandCode(Code = "GS")]
        GetDeviceState,
        [CommandCode(Code = "SL")]
        SetLedState
    }
}
