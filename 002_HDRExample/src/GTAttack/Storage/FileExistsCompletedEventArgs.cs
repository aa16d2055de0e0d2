/*
 * Immutable result of a file existence check: Result holds whether the file exists, Error holds
 * any exception raised, and UserState holds the object the caller supplied.
 */
using System;

namespace GTAttack.Storage
{
    public struct FileExistsCompletedEventArgs
    {
        public Exception Error { get; private set; }
        public object UserState { get; private set; }
        public bool Result { get; private set; }

        public FileExistsCompletedEventArgs(Exception error, bool result, object userState)
            : this()
        {
            Error = error;
            Result = result;
            UserState = userState;
        }
    }
}
