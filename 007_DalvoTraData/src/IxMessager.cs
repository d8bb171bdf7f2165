/*
 * Message sink: progress, info and detail messages are sent, while an error message comes back as
 * an Exception for the caller to throw.
 */
using System;

namespace DalvoTra.Data
{
	public interface IxMessager
	{
		void SendProgressMessage(CxWriterProgress progress);
	
		void SendInfoMessage(string	mne,		params string[]	parameters);
		void SendDetailMessage(string	mne,		params string[]	parameters);
		Exception BuildErrorMessage	(string	mne,	params string[]	parameters);
	}
}
