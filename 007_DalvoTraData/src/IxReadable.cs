/*
 * A named, readable source with a row count and columns, opened as a data reader over all columns
 * or a given subset.
 */
using System.Data;
using System.Collections;

namespace DalvoTra.Data
{
	public interface IxReadable
	{
		string Name				{get;}
		int RowCount				{get;}
		ICollection RegisteredColumns		{get;}

		ICollection CurrentSchema			{get;}
		IDataReader OpenReader			(int timeOut);
		IDataReader OpenReader			(ICollection columns,	int timeOut);
		void Close();
	}
}
