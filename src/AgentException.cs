/*
 * Builds the exception used by agents and data objects. The message is prefixed with the agent's
 * runtime type or the data object's mode, and a worker failure is kept as the inner exception.
 */
using System;

namespace BrivaTia
{
    public class AgentException : Exception
    {
        internal AgentException(string message)
            : base(message)
        {
        }

        internal AgentException(Agent agent, string message, Exception innerException)
            : base("Agent exception: Type: " + agent.GetType() + " Message: " + message, innerException)
        {
        }

        internal AgentException(DataObject helper, string message)
            : base("DataObject exception: Type: " + helper.GetKind() + " Message: " + message)
        {
        }
    }
}
