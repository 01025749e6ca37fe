namespace AlbeLix.Models.Remote.Interfaces;

/// <summary>
/// This interface contains two messages :<br/>
/// - CustomerMessage: Message contained inside the REST response adressed to customer.<br/>
/// - Message: Message built from CytaLin's PrepareMessage() method. It contains the entire response (Status + Content).<br/>
/// </summary>
public interface IResponse
{
    /// <summary>
    /// Either message may be empty depending on the response received.
    /// </summary>
    string CustomerMessage { get; }
    string Message { get; }
}
