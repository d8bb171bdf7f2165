/*
 * Writes engine notifications to a text file as colon-separated records: session inserts or
 * updates with their status, step actions with status and info, detail messages, and errors. All
 * four subscriber callbacks build one line and pass it to WriteRecord. WriteRecord opens the file
 * on the first record, then keeps the writer open and flushes after every line.
 */
using System;
using System.IO;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxFileLoger: IxSessionSubscriber, IxStepSubscriber, IxMessageSubscriber, IxErrorSubscriber
	{
		protected StreamWriter m_Writer;
		protected string m_FileName = "";

		public CxFileLoger(string fileName)
		{
			m_FileName = fileName;
		}

		#region IxSessionSubscriber Members

		public void SessionEvent(ExSessionMessage mes)
		{
			string line = "";
			CxSessionData session = mes.Session;
			if (mes.Type == NxMessageType.Insert)
				line = "INSERT";
			else
				line = "UPDATE";

			line += ":" + CxSessionUtils.ExStatusToStr(session.Status);
            
			WriteRecord(line);
		}

		#endregion

		#region IxStepSubscriber Members

		public virtual void StepEvent(CxContextData context, ExStepMessage mes)
		{
			CxStepData step = mes.Step;
			string textLine = "";
			if (mes.Type == NxMessageType.Insert)
				textLine = ":ACTION:INSERT";
			else
				textLine = ":ACTION:UPDATE";
            
			// Example: an update of a step named Load gives "STEP:Load:ACTION:UPDATE:STATUS:"
			// followed by the status, then ":INFO:" and the step's info text.
			textLine = "STEP:" + step.StepName + textLine + ":STATUS:" + step.Status + ":INFO:" + step.Info;
			WriteRecord(textLine);
		}
      
		#endregion

		#region IxMessageSubscriber Members

		public virtual void MessageEvent(CxContextData context, ExResourceMsg mes)
		{
			string textLine = "STEP:" + context.Step.StepName + ":DETAIL:" + mes.Message;
			WriteRecord(textLine);
		}

		#endregion

        #region IxErrorSubscriber Members

        public void ErrorEvent(CxContextData context, ExResourceMsg mes)
        {
            string textLine = "";
            // An error reported with no current step is written as "ERROR:" plus the message,
            // without a step prefix.
            if (context.Step == null)
                textLine = "ERROR:" + mes.Message;
            else
                textLine = "STEP:" + context.Step.StepName + ":ERROR:" + mes.Message;
            
            WriteRecord(textLine);
        }

        #endregion

		protected virtual void WriteRecord(string text)
		{
			if (m_Writer == null)
			{
				// The file is created relative to the working directory with FileMode.Create, so
				// an existing file of that name is overwritten on the first record. FileShare.Read
				// lets other readers open it while it is being written.
				FileStream fs = new FileStream( @"./" + m_FileName, FileMode.Create, FileAccess.Write, FileShare.Read);
				m_Writer = new StreamWriter(fs);
			}

			m_Writer.Write(text + "\n");
			m_Writer.Flush();
		}

	}
}
