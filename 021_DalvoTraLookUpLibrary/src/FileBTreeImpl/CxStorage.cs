/*
 * Owns one temporary file created under a fresh GUID name in the given directory. Both buffer
 * modes wrap it in a BufferedStream of the given size. Dispose deletes the file.
 */
namespace DalvoTra.LookUpLibrary.FileBTreeImpl
{
	using System;
	using System.IO;

	internal class CxStorage : IDisposable
	{
		public enum BufferMode
		{
			None,
			DataBuffer,
			IndexBuffer
		}

		private string m_FileName;

		private Stream m_Stream;

		public CxStorage(string tempDirectory, BufferMode bufferMode, int bufferSize)
		{
			m_FileName = NewFileName(tempDirectory);
			// CreateNew makes the open fail rather than reuse an existing file, and other openers
			// may only read it.
			m_Stream = File.Open(m_FileName, FileMode.CreateNew,
				FileAccess.ReadWrite, FileShare.Read);
			switch (bufferMode)
			{
				case BufferMode.DataBuffer:
				case BufferMode.IndexBuffer:
					m_Stream = new BufferedStream(m_Stream, bufferSize);
					break;
			}
		}

		public static string NewFileName(string tempDirectory)
		{
			return string.Concat(tempDirectory, "\\", Guid.NewGuid().ToString(), "GLL.dbs");
		}

		public Stream Stream
		{
			get{return m_Stream;}
		}

		public void Dispose()
		{
			// Clearing both fields makes a second Dispose do nothing.
			if(m_FileName != null && m_Stream != null)
			{
				m_Stream.Close();
				m_Stream = null;
				File.Delete(m_FileName);
				m_FileName = null;
			}
		}
	}
}
