/*
 * Tracks the current state of a chain of IState objects. Each state announces its successor
 * through StateChange, and the machine moves its handler to that successor and calls its
 * OnStateEntry, starting with the first state.
 */
using System;

namespace BrivaTia
{
    public class StateMachine<T0> where T0 : IState
    {
        public StateMachine(T0 impl)
        {
            state = impl;
            state.StateChange += OnStateChanging;
            state.OnStateEntry();
        }

        public T0 State
        {
            get { return state; }
        }

        T0 state;

        void OnStateChanging(IState sender, IState next)
        {
            state.StateChange -= OnStateChanging;
            // Compares references through object casts because T0 has no equality operator. A
            // change reported by a state other than the current one throws.
            if ((object)state != (object)(T0)sender)
                throw new Exception("Error in state machine: leaving state that is not the current state. Multithreading problem?");
            else
                state = (T0)next;
            state.StateChange += OnStateChanging;
            state.OnStateEntry();
        }
    }
}
