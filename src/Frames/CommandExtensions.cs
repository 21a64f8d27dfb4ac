/*
 * Finds the CommandCode attribute on an enum value by reflection, returning null when no member
 * matches, as for an undefined value such as (Command)5, or when the attribute is absent.
 */
using System;
using System.Linq;

namespace Communication.Frames
{
    public static class CommandExtensions
    {
        public static CommandCode GetCode(Enum enumValue)
        {
            var memInfo = enumValue.GetType().GetMember(enumValue.ToString());
            var member = memInfo.FirstOrDefault();
            if (member != null)
            {
                return (CommandCode)member.GetCustomAttributes(typeof(CommandCode), false).FirstOrDefault();
            }
            return null;
        }
    }
}
