/*
 * Immutable result passed when a file action finishes: the exception it raised, if any, and the
 * state object the caller supplied.
 */
using System;

namespace GTAttack.Storage
{
    public struct FileActionCompletedEventArgs
    {
        public Exception Error { get; private set; }
        public object UserState { get; private set; }

        public FileActionCompletedEventArgs(Exception error, object userState)
            : this()
        {
            Error = error;
            UserState = userState;
        }
    }
}
