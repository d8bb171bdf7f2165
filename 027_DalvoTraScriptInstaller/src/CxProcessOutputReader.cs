/*
 * Collects the standard output and standard error of a started process into two strings. Read
 * starts one background thread per stream, and each thread appends lines until ReadLine returns
 * null or throws. WaitForEnd joins both threads, after which Output and Error hold the full text.
 * Read must be called before WaitForEnd.
 */
using System;
using System.Diagnostics;
using System.Threading;
using DalvoTra.Utils;

namespace DalvoTra.ScriptInstaller
{
	public class CxProcessOutputReader
	{
		protected Process m_Process;
		protected Thread m_OutputThread;
		protected Thread m_ErrorThread;
		protected string m_Output = "";
		protected string m_Error = "";
		
		public CxProcessOutputReader(Process process)
		{
            m_Process = process;
		}

		/// <summary>
		/// Loops to the end of the stream and treats any exception as the end, such as
		/// InvalidOperationException when output is not redirected. Each line gets a CRLF prefix
		/// only when CxUtils.NotEmpty accepts the text gathered so far.
		/// </summary>
		protected void ReadOutput()
		{
            string line = null;
            do
            {
                try
                {
                    line = m_Process.StandardOutput.ReadLine();
                }
                catch (Exception)
                {
                    line = null;
                }
                if (line != null)
                {
                    lock (m_Output)
                    {
                        m_Output += (CxUtils.NotEmpty(m_Output) ? "\r\n" : "") + line;
                    }
                }
            }
            while (line != null);
		}

		/// <summary>
		/// Builds m_Error from standard error in the same way ReadOutput builds m_Output.
		/// </summary>
		protected void ReadError()
		{
            string line = null;
            do
            {
                try
                {
                    line = m_Process.StandardError.ReadLine();
                }
                catch (Exception)
                {
                    line = null;
                }
                if (line != null)
                {
                    lock (m_Error)
                    {
                        m_Error += (CxUtils.NotEmpty(m_Error) ? "\r\n" : "") + line;
                    }
                }
            }
            while (line != null);		
		}
		
		/// <summary>
		/// Each stream gets its own thread, because reading one redirected stream to its end while
		/// the other fills its pipe buffer can stall the child process.
		/// </summary>
		public void Read()
		{			
			m_OutputThread = new Thread(new ThreadStart(ReadOutput));
			// A background thread does not keep the application alive if it exits before the
			// stream closes.
			m_OutputThread.IsBackground = true;
			m_OutputThread.Start();	
			
			m_ErrorThread = new Thread(new ThreadStart(ReadError));
			m_ErrorThread.IsBackground = true;
			m_ErrorThread.Start();				
		}

		/// <summary>
		/// Waits until both streams are read to their end, once the process has exited.
		/// </summary>
		public void WaitForEnd()
		{
			// Blocks until each reader sees its stream end; before Read both fields are null and
			// Join throws NullReferenceException.
			m_OutputThread.Join();
			m_ErrorThread.Join();
		}

        /// <summary>
        /// Returns the text gathered so far, which is complete only after WaitForEnd.
        /// </summary>
        public string Output
        {
            get
            {
                string output = "";
                lock (m_Output)
                {
                    output = m_Output;
                }
                return output;
            }
        }

        public string Error
        {
            get
            {
                string error = "";
                lock (m_Error)
                {
                    error = m_Error;
                }
                return error;
            }
        }
	}
}
