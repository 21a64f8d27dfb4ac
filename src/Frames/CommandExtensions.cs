using System;
using System.Linq;

namespace Communication.Frames
{
    public static class CommandExtensions
    {
        /// <summary>
        /// Returns null when the value has no CommandCode attribute or no matching member; callers
        /// that read Code then fail.
        /// </summary>
        public static CommandCode GetCode(Enum enumValue)
        {
            var memInfo = enumValue.GetType().GetMember(enumValue.ToString());
            var enumAttribute = memInfo.FirstOrDefault();
            if (enumAttribute != null)
            {
                var attribute = (CommandCode)enumAttribute.GetCustomAttributes(typeof(CommandCode), false).FirstOrDefault();
                return attribute;
            }
            return null;
        }
    }
}
