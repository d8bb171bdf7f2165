/*
 * Shows session and step progress on the console, with one screen line per session or step that is
 * rewritten in place as its status changes. A Created message stores the current cursor position
 * under the session or step id in a shared static table. Later messages look that position up and
 * overwrite the same line. WriteConsoleLine blanks the line, writes the cleaned text, then moves
 * the cursor to the tracked m_MaxPosition so that later output follows.
 */
using System;
using System.Collections;
using DalvoTra.NativeUtils;
using DalvoTra.DataGenerator.Engine;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.DGC
{
	public class CxConsoleLoger : IxSessionSubscriber,IxStepSubscriber,IxMessageSubscriber,IxErrorSubscriber
	{															
		const int  MAX_LINE_SIZE = 100;
		private static CxConsoleLoger m_Loger = null;
		/// <summary>
		/// Stays (-1,-1) until the first write; StepEvent checks this value to know that no line
		/// has been written yet.
		/// </summary>
		static Position m_MaxPosition;

		private CxConsoleLoger()
		{
			m_MaxPosition.X = -1;
			m_MaxPosition.Y = -1;
		}

		public static CxConsoleLoger GetInstance()
		{
			if( m_Loger == null)
			{
				m_Loger = new CxConsoleLoger();
			}
			return m_Loger;
		}

		/// <summary>
		/// Maps a session id or step id to the console position of its line.
		/// </summary>
		private static Hashtable m_Positions = new Hashtable();

		private static void WriteConsoleLine(Position pos, String text)
		{
			Position oldPos = CxConsoleUtils.GetStdOutPos();
			Position consoleSize = CxConsoleUtils.GetWindowSize();

			CxConsoleUtils.SetStdOutPos(pos);
            
			String spaceLine = " ";
			// Fills the line with spaces up to the window width minus one, so that any longer
			// earlier text is erased.
			spaceLine = spaceLine.PadRight((int)consoleSize.X-1,' ');
			CxConsoleUtils.ConsoleWrite(spaceLine);  
			CxConsoleUtils.SetStdOutPos(pos);

	        // Line breaks and tabs become spaces so the text takes exactly one console line and
	        // does not push later lines down.
	        text = text.Replace("\r"," ");
			text = text.Replace("\n"," ");
			text = text.Replace("\t"," ");
	        
			// For example, a 150-character text is cut to its first 99 characters.
			if(text.Length > MAX_LINE_SIZE -1)
			{
				text = text.Substring(0,MAX_LINE_SIZE-1);
			}

			if(consoleSize.X < text.Length)
			{
				consoleSize.X = (short)text.Length;
				CxConsoleUtils.SetWindowSize(consoleSize);
			}

			CxConsoleUtils.ConsoleWriteLine(text);  

			// Position is a value type, so moving to the next line here does not change the entry
			// stored in m_Positions.
			pos.Y++;
			m_MaxPosition = oldPos.Max(pos);

			CxConsoleUtils.SetStdOutPos(m_MaxPosition);
		}

		#region Events


		public void SessionEvent(ExSessionMessage mes)
		{

			CxSessionData ses = mes.Session;

			Position pos;
			if(mes.Type == NxMessageType.Created)
			{
				pos = CxConsoleUtils.GetStdOutPos();
				m_Positions[ses.SessionId] = pos;
			}
				
			else if( m_Positions.ContainsKey(ses.SessionId))
			{
				pos = (Position)m_Positions[ses.SessionId];
			}
			else
				pos = CxConsoleUtils.GetStdOutPos();

			string info = "Session status:" +  CxSessionUtils.ExStatusToStr(ses.Status);

			WriteConsoleLine(pos,info);            
		}

		public void StepEvent(CxContextData context, ExStepMessage mes)
		{
			CxStepData step = mes.Step;
			Position pos;

			if(mes.Type == NxMessageType.Created)
			{
				if(m_MaxPosition.X == -1 && m_MaxPosition.Y == -1 )
				{
					pos = CxConsoleUtils.GetStdOutPos();
				}
				else
					pos = m_MaxPosition.Max(CxConsoleUtils.GetStdOutPos());
				m_Positions[step.StepId] = pos;
			}				
			else
			{
				// A Created message for this step must come first; otherwise the lookup returns
				// null and the unboxing throws.
				pos = (Position)m_Positions[step.StepId];
			}

			string info = "  " + step.StepName + " Status:" + step.Status + " Info : " + step.Info;

			// next statement is not necessary in case of sequential step execution
			lock(this)
			{  
				WriteConsoleLine(pos,info);
			}
		}

		public void MessageEvent(CxContextData context, ExResourceMsg mes)
		{
			// Only messages with this one code are printed.
			if(mes.MNE == "ENGINE_086")
				Console.WriteLine(mes.Message);
		}

		public void ErrorEvent(CxContextData context, ExResourceMsg mes)
		{
			Console.WriteLine("   STEP DETAIL:" + mes.Message);
		}
		#endregion
	}
}
