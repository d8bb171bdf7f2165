/*
 * Holds the workstation name of a lock holder, empty until assigned.
 */
using DalvoTra.Data;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	// Lock info class
	public class CxLockerInfo
	{
		public string   WorkstationName = "";

		public CxLockerInfo()
		{
		}
	}
}
