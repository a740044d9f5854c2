using System;

namespace BrivaTia
{
    /// <summary>
    /// Outcome of a file operation: a is Direction.Up on success and Direction.Down on failure,
    /// c the message (empty on success).
    /// </summary>
    public struct LoadDetails
    {
        public Direction Result;
        public string Message;

        /// <summary>
        /// A failure with the given message.
        /// </summary>
        public static LoadDetails Failure(string message)
        {
            LoadDetails details = new LoadDetails();
            details.Result = Direction.Down;
            details.Message = message ?? "";
            return details;
        }

        /// <summary>
        /// A success.
        /// </summary>
        public static LoadDetails Success()
        {
            LoadDetails details = new LoadDetails();
            details.Result = Direction.Up;
            details.Message = "";
            return details;
        }
    }
}
