/*
 * Attribute holding the text code that RequestFormatter writes into request frames.
 */
using System;

namespace Communication.Frames
{
    public class CommandCode : Attribute
    {
        public string Code { get; set; }
    }
}
