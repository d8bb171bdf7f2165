using System;
using DalvoTra.DataGenerator.Engine.Common;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// Exception class for stop generation
	/// </summary>
	public class ExStopGeneration : ExRuntimeError
	{
        
		private ExResourceMsg m_OriginalMessage;

		public ExResourceMsg OriginalMessage
		{
			get	{return m_OriginalMessage;}
		}

		
		/// <summary>
		/// Keeps the resource message so handlers can reuse it. With the string constructor,
		/// OriginalMessage stays null.
		/// </summary>
		public ExStopGeneration(ExResourceMsg message) : base(message.Message)
		{
			m_OriginalMessage =  message;
		}

		/// <summary>
		/// Create exception with exception message.
		/// </summary>
		/// <param name="message">Exception message</param>
		public ExStopGeneration(string message) : base(message)
		{		   
		}
	}
}
