/*
 * Receives error reports and each incoming or outgoing message together with its connection id.
 */
namespace DalvoTra.Remoting
{
  public interface IxCommunicatorMessager
  {
    void SenderError(string message);
    void ReceiverError(string message);
    void IncomingMessage(string connectionId, CxCommunicatorMessage message);
    void OutgoingMessage(string connectioId, CxCommunicatorMessage message);
  }
}
