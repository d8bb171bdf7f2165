/*
 * Adapts the IxMessager interface onto the engine's session messaging. Progress reports go to
 * CxDGSession.StepProgressMessage. Info and detail calls turn a mnemonic and its parameters into
 * an ExResourceMsg and send it as a session detail message without thread info. BuildErrorMessage
 * only builds the message and returns it as an Exception, so the caller decides whether to throw.
 * DeleteFlowObject passes a new instance to the run's writer connection.
 */
using System;
using System.Resources;

using DalvoTra.Data;
using DalvoTra.Utils;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine;

namespace DalvoTra.DataGenerator.Engine
{
	//--------------------------------------------
	public class CxMessager : IxMessager
	{
		//--------------------------------------------
		public void SendProgressMessage(CxWriterProgress progress)
		{
			CxDGSession.StepProgressMessage(progress);
		}
		//--------------------------------------------
		public void SendInfoMessage(string mne, params string[] parameters)
		{
			// Info and detail messages take the same path here, so both appear as detail messages.
			ExResourceMsg info = ExResourceMsg.CreateMessage(mne, parameters);
			DalvoTra.DataGenerator.Engine.CxSession.DetailMessage(info, /*withThreadInfo=*/false);
		}
		//--------------------------------------------
		public void SendDetailMessage(string mne, params string[] parameters)
		{
			ExResourceMsg info = ExResourceMsg.CreateMessage(mne, parameters);
			DalvoTra.DataGenerator.Engine.CxSession.DetailMessage(info, /*withThreadInfo=*/false);
		}
		//--------------------------------------------
		public Exception BuildErrorMessage(string mne, params string[] parameters)
		{
			// Nothing is thrown here; the caller throws the returned ExResourceMsg if it wants to.
			return ExResourceMsg.CreateMessage(mne, parameters);
		}
		//--------------------------------------------
	}
}
