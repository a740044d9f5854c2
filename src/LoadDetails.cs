using System;

namespace BrivaTia
{
    /// <summary>
    /// Outcome of a file operation: a is Direction.Up on success and Direction.Down on failure,
    /// c the message (empty on success).
    /// </summary>
    public struct LoadDetails
    {
        public Direction a;
        public string c;

        /// <summary>
        /// A failure with the given message.
        /// </summary>
        public static LoadDetails Failure(string message)
        {
            LoadDetails details = new LoadDetails();
            details.a = Direction.Down;
            details.c = message ?? "";
            return details;
        }

        /// <summary>
        /// A success.
        /// </summary>
        public static LoadDetails b()
        {
            LoadDetails details = new LoadDetails();
            details.a = Direction.Up;
            details.c = "";
            return details;
        }
    }
}
