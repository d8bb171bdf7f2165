/*
 * Kinds of control message. Communicators read a Command's first parameter as its text.
 */
namespace DalvoTra.Remoting
{
  public enum NxControlMessageType
  {
    Command = 0,
    Unknown = 1,
  }
}
