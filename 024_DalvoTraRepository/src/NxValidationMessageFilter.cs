/*
 * Message filter flags: All is 3, and ErrorsOnly and ErrorMessagesOnly both equal Error.
 */
using System;

namespace DalvoTra.Repository {
  [Flags]
  public enum NxValidationMessageFilter {
    Error = 1,
    Warning = 2,
    All = Error | Warning,
    ErrorsOnly = Error,
    ErrorMessagesOnly = Error
  }
}
