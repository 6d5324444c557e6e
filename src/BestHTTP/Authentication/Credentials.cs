/*
 * Holds a user name, a password and an authentication type. All three are set once by a
 * constructor and cannot be changed afterwards.
 */
using System;

namespace BestHTTP.Authentication
{
    /// <summary>
    /// Contains username, password and the type of the authentication (if we knew it for sure).
    /// This is an immutable class.
    /// </summary>
    public sealed class Credentials
    {
        /// <summary>
        /// The type of the authentication.
        /// </summary>
        public AuthenticationTypes Type { get; private set; }
        
        /// <summary>
        /// The user's name.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// The user's password.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Chains to the three-argument constructor with the type set to Unknown, for when the
        /// scheme is not known in advance.
        /// </summary>
        public Credentials(string userName, string password)
            :this(AuthenticationTypes.Unknown, userName, password)
        {}

        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }
    }
}
