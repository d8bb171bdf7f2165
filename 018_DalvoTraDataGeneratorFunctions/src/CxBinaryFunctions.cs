/*
 * Supplies random binary and long-text values, either generated in memory or read from a file
 * picked at random from a folder and a comma-separated mask list. GetRandomFilename builds the
 * matching file list with CreateFilelist, keyed by the folder and mask pair through GETVAR/SETVAR.
 * ReadFile and ReadText then read a prefix of the chosen file. The CLOB variants only convert the
 * BLOB bytes to a string. A fixed image is loaded from an embedded resource on first use.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxBinaryFunctions :   CxBusinessFunctions
	{
		public byte[] GET_BLOB(int length)
		{
			byte[] resBuf = new byte[length];
			for (int ii = 0; ii < length; ii++)
			{
				resBuf[ii] = (byte)Random.Next(0, 255);
			}
			return resBuf;
		}
		
		/// <summary>
		/// When no file matches, the filename is empty, File.Exists fails and the result is null
		/// rather than an exception.
		/// </summary>
		public byte[] GET_BLOB(string folder, string fileMasks, int length)
		{
			string filename = GetRandomFilename(folder, fileMasks);
			return ReadFile(filename, length);
		}

		public string GET_CLOB(int length)
		{
			byte[] bytes = GET_BLOB(length);
			return CxUtils.ToString(bytes);
		}

		public string GET_CLOB(string folder, string fileMasks, int length)
		{
			byte[] bytes = GET_BLOB(folder, fileMasks, length);
			return CxUtils.ToString(bytes);
		}

		private const string IMAGE_FILE = "dalvotra_logo.jpg";
		private const int READ_BLOCK_SIZE = 1024;
		/// <summary>
		/// Static, so every instance shares one loaded copy and each caller receives the same
		/// array.
		/// </summary>
		private static byte[] m_image;
		
		public byte[] GET_IMAGE()
		{
			if (m_image == null)
			{
				m_image = GetImage();
			}
			return m_image;
		}
		
		public byte[] GET_IMAGE(string folder, string fileMasks)
		{
			// A length of 0 makes ReadFile read the whole file.
			return GET_BLOB(folder, fileMasks, 0);
		}

		public string LONG_TEXT(string folder, string fileMasks, int length)
		{
			string filename = GetRandomFilename(folder, fileMasks);
			if (CxUtils.IsEmpty(filename))
			{
				// With no matching file this falls back to the generated LONG_TEXT of the same
				// length.
				return LONG_TEXT(length);
			}
			else
			{
				return ReadText(filename, length);
			}		
		}

		private byte[] GetImage()
		{
			byte[] res = null;
			Stream stream = CxUtils.LoadStreamFromResource(typeof(CxBinaryFunctions).Assembly, IMAGE_FILE);
			res = new byte[stream.Length];
			int nResWriteIndex = 0;
			int bitRead = stream.ReadByte();
			while (bitRead > -1)
			{
				res[nResWriteIndex++] = (byte)bitRead;
				bitRead = stream.ReadByte();
			}
			return res;
		}

		private byte[] ReadFile(string filename, long length)
		{
			byte[] res = null;
			if (!File.Exists(filename))
			{
				return res;
			}
			else
			{
				using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
				{
					// Zero means the file's full length; any other value is the exact number of
					// bytes read.
					long len = (length == 0) ? fs.Length : length;
					res = new byte[len];
					for (long idx = 0; idx != len; idx++)
					{
						res[idx] = (byte)fs.ReadByte();
					}
				}
			}
			return res;
		}

		private ArrayList CreateFilelist(string folder, string fileMasks)
		{
			ArrayList lst = new ArrayList();
			if (CxUtils.IsEmpty(folder) && CxUtils.IsEmpty(fileMasks))
			{
				return lst;
			}
			// Each mask is first tried against the folder; if that adds nothing, the mask itself
			// is read as a path with its own directory part. ArgumentException from a malformed
			// path or mask is ignored for that mask.
			foreach (string masks in fileMasks.Split(new char[]{','})) 
			{
				int sav = lst.Count;
				try
				{
					if (CxUtils.IsEmpty(folder))
					{
						lst.AddRange(Directory.GetFiles(Path.GetDirectoryName(masks), Path.GetFileName(masks)));
					}
					else
					{
						lst.AddRange(Directory.GetFiles(folder, masks));
					}
				}
				catch (ArgumentException)
				{
					//do nothing
				}
				if (lst.Count == sav)
				{
					try 
					{
						lst.AddRange(Directory.GetFiles(Path.GetDirectoryName(masks), Path.GetFileName(masks)));
					}
					catch (ArgumentException)
					{
						//do nothing
					}
				}
			}
			return lst;
		}

		protected string GetRandomFilename(string folder, string fileMasks)
		{
			string key = string.Format("folder={0};fileMasks={1}", folder, fileMasks);
			ArrayList fileList = (ArrayList)GETVAR(key);
			// The list is built only when the lookup returns null, and an empty list is stored as
			// well.
			if (fileList == null)
			{
				fileList = CreateFilelist(folder, fileMasks);
				SETVAR(key, fileList);
			}
			if (fileList.Count == 0)
			{
				return string.Empty;
			}
			int n = Random.Next(0, fileList.Count);
			return (string)fileList[n];
		}

		private string ReadText(string filename, int length)
		{
			string res = null;
			if (!File.Exists(filename))
			{
				return res;
			}

			using (StreamReader reader = new StreamReader(filename))
			{
				string str;
				// Lines are joined without separators, and reading stops once the text exceeds
				// length. A file with no lines gives null.
				while ((str = reader.ReadLine()) != null)
				{
					res += str;
					if (length > 0 && res.Length > length) {break;}
				}
			}
			if (length > 0 && res != null && res.Length > length)
			{
				return res.Substring(0, length);
			}
			return res;
		}

	}

}
