using System;

namespace BrivaTia
{
    /// <summary>
    /// A state followed by StateMachine: it raises StateChange with itself and the state that takes
    /// over, and OnStateEntry is called when it becomes the current state.
    /// </summary>
    public interface IState
    {
        event Action<IState, IState> StateChange;

        void OnStateEntry();
    }
}
