/*
 * Parses a string into an enum value, ignoring case. On failure it throws with a message listing
 * every name of the enum.
 */
using System;
using System.Linq;

namespace BrivaTia
{
    public static class SwitchExtenstions
    {
        public static TEnum SwitchAssignFrom<TEnum>(String value) where TEnum : struct
        {
            TEnum result;
            // Enum.TryParse also accepts numeric strings, including numbers that match no defined
            // name.
            if (!Enum.TryParse(value, true, out result))
            {
                var errorText = "'{0}' is not a valid option. Please use one of {1}";
                var source = Enum.GetNames(typeof(TEnum));
                // Aggregate joins the names with commas, for example Red,Green,Blue. It throws on
                // an enum with no names.
                throw new ArgumentException(String.Format(errorText, (object)value, source.Aggregate<String>(JoinOptions)));
            }
            return result;
        }
        private static String JoinOptions(String validOption, String option)
        {
            return String.Format("{0},{1}", validOption, option);
        }
    }
}
