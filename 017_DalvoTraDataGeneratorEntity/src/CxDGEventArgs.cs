using System;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// Arguments of the data generator's own events (DxDGEventHandler).
	/// </summary>
	public class CxDGEventArgs : EventArgs
	{
		public CxDGEventArgs()
		{
		}
	}
}
