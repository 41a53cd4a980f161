/*
 * UserDataUpdater.Update throws this when a stored record's version is newer than
 * UserData.Version.
 */
using System;

namespace ChaseGame.UserData
{
    public class UserDataNotSupportException : SystemException
    {
        public UserDataNotSupportException() { }
        public UserDataNotSupportException(string message) : base(message) { }
        public UserDataNotSupportException(string message, Exception innerException) : base(message, innerException) { }
    }
}
