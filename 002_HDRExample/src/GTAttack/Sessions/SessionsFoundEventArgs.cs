/*
 * Event data that stores the list of available sessions passed at construction; subscribers can
 * read it but not replace it.
 */
using System;
using System.Collections.Generic;

namespace GTAttack.Sessions
{
    public class SessionsFoundEventArgs : EventArgs
    {
        public SessionsFoundEventArgs(IList<AvailableSession> sessionsFound)
        {
            SessionsFound = sessionsFound;
        }

        public IList<AvailableSession> SessionsFound { get; private set; }
    }
}
