/*
 * Collects an error's title, message, details, kind and exception into one definition object and
 * shows it in a CxErrorDialog. The static Show fills a new instance and calls Edit, which hands
 * the dialog this object and disposes the dialog once its Edit returns.
 */
using System;

using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
	public class CxErrorDefinition : CxAbstractDefinition
	{
		protected string m_Title = "";
		protected string m_Message = "";
		protected string m_Details = "";
		protected NxErrorType m_ErrorType;
		protected Exception m_Exception;


		public static void Show(string title, string message, string details, NxErrorType errorType, Exception e)
		{
			// The constructor is protected, so Show is how outside code gets one. All five values
			// are set before Edit because the dialog is given this object.
			CxErrorDefinition l = new CxErrorDefinition();
			l.Title = title;
			l.Message = message;
			l.Details = details;
			l.ErrorType = errorType;
			l.Exception = e;
			
			l.Edit();
		}


		protected CxErrorDefinition()
		{
		}

		public string Title
		{
			get
			{
				return m_Title;
			}
			set
			{
				m_Title = value;
			}
		}
		
		[AxDefinitionProperty]
		public string Message
		{
			get
			{
				return m_Message;
			}
			set
			{
				m_Message = value;
			}
		}

		[AxDefinitionProperty]
		public string Details
		{
			get
			{
				return m_Details;
			}
			set
			{
				m_Details = value;
			}
		}

		public NxErrorType ErrorType
		{
			get
			{
				return m_ErrorType;
			}
			set
			{
				m_ErrorType = value;
			}
		}

		protected void Edit()
		{
			using (CxErrorDialog gui = new CxErrorDialog())
			{
				gui.Definition = this;
				gui.Edit();
			}
		}

		/// <summary>
		/// The view title is whatever Show received as title.
		/// </summary>
		public override string GetViewTitle()
		{
			return Title;
		}

		public Exception Exception
		{
			get
			{
				return m_Exception;
			}
			set
			{
				m_Exception = value;
			}
		}
	}
}
