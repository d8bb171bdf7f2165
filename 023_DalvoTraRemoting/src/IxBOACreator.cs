/*
 * Factory for the proxy-side and the server-side BOA of a reference on one connection.
 */
namespace DalvoTra.Remoting
{
  public interface IxBOACreator
  {
    CxAbstractBOA CreateProxyBOAObject(CxClassReference reference, CxAbstractCommunicator communicator, string connectionId);
    CxAbstractBOA CreateServerBOAObject(CxClassReference reference, CxAbstractCommunicator communicator, string connectionId);
  }
}
