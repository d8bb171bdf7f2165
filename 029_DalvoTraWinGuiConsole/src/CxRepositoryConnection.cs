/*
 * Base for a repository connection whose hooks do nothing and report failure. InitialConnect reads
 * stored settings, then logs in if the connection is defined or asks for a definition if not, and
 * saves only on success. ConnectTo always asks for a new definition.
 */
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	public class CxRepositoryConnection
	{
		public CxRepositoryConnection()
		{
		}
		public virtual void Dispose()
		{
		}
		public virtual CxAbstractRepositoryReader GetReader()
		{
			return null;
		}
		public virtual bool Login()
		{
			return false;
		}
		public virtual bool IsDefined()
		{
			return false;
		}
		public virtual bool Define()
		{
			return false;
		}
		public virtual void Save()
		{
		}
		public virtual void Read()
		{
		}
		public bool InitialConnect()
		{
			bool isOk = false;
			this.Read();
			if(this.IsDefined())
			{
				isOk = this.Login();
			}
			else
			{
				isOk = this.Define();
			}
			if(isOk)
			{
				this.Save();
			}
			return(isOk);
		}
		public bool ConnectTo()
		{
			bool isOk = this.Define();
			if(isOk)
			{
				this.Save();
			}
			return(isOk);
		}
	}
}
