/*
 * Exception carrying a message and, optionally, the underlying exception that caused the failure.
 */
namespace Engine.Scripting2.Runtime.Lib.Cryptography;

public class CryptographyException : Exception
{
    public CryptographyException(string message) : base(message)
    {
    }

    public CryptographyException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
