/*
 * Turns message identifiers with parameters into resource messages. Info messages reach a progress
 * callback as text when one is present. Error messages are returned as exceptions for the caller
 * to throw. Progress and detail messages are accepted and dropped.
 */
using System;

using DalvoTra.Utils;

namespace DalvoTra.Data
{

// ============================================================================

public class CxSimpleMessager : IxMessager
{
	private	DxProgressHandler	m_ProgressHandler;

	private	DxProgressHandler	ProgressHandler	{get {return m_ProgressHandler;   } set {m_ProgressHandler = value;   } } 

//----------------------------------------------------------------------

public CxSimpleMessager() {}

//----------------------------------------------------------------------

public void SendProgressMessage(CxWriterProgress progress)
{
}
//----------------------------------------------------------------------

public void SendInfoMessage(String mne, params String[] parameters)
{
  // Without a handler the message is never built, so the call does nothing.
  if (ProgressHandler != null)
  {
    ExResourceMsg obj = ExResourceMsg.CreateMessage(mne, parameters);
    ProgressHandler((obj as Exception).Message);
  }
}

//----------------------------------------------------------------------

public void SendDetailMessage(String mne, params String[] parameters)
{
}
//----------------------------------------------------------------------

public Exception  BuildErrorMessage(String mne, params String[] parameters) 
{
  // Parameters come in name/value pairs, as in the calls that pass "FIELD_NAME" followed by a
  // column name. The caller throws the result itself, as the CSV inserter and the number format do
  // with throw messager.BuildErrorMessage(...).
  ExResourceMsg obj = ExResourceMsg.CreateMessage(mne, parameters);
  return obj as Exception;
}
//----------------------------------------------------------------------
}



// ============================================================================
}
