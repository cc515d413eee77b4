namespace Prinozo.Integration.SPin.Exceptions;

/// <summary>
/// A terminal call that failed or gave no reply.
/// </summary>
public class SpinApiException : Exception
{
    public SpinApiException(string message) : base(message) { }

    public SpinApiException(string message, Exception innerException) : base(message, innerException) { }
}
