/*
 * Names the HTTP authentication schemes, with Unknown fixed at 0 so that it is the enum's default
 * value.
 */
using System.Security.Cryptography;

using BestHTTP.Extensions;

namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown = 0,
        Basic,
        Digest
    }
}
