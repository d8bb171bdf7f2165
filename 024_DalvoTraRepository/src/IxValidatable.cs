/*
 * Declares two validation entry points, a general one and one before saving, plus the list of
 * results they leave.
 */
using DalvoTra.Data;
using DalvoTra.Utils;
using System.Collections;

namespace DalvoTra.Repository {
  public interface IxValidatable {
    bool Validate();
    bool ValidateBeforeSave();
    IList ValidateResult { get; }
  }
}
