/*
 * Immutable result of a file listing: Result is the array of file names found, Error holds any
 * exception raised, and UserState holds the object the caller supplied.
 */
using System;

namespace GTAttack.Storage
{
    public struct GetFilesCompletedEventArgs
    {
        public Exception Error { get; private set; }
        public object UserState { get; private set; }
        public string[] Result { get; private set; }

        public GetFilesCompletedEventArgs(Exception error, string[] result, object userState)
            : this()
        {
            Error = error;
            Result = result;
            UserState = userState;
        }
    }
}
