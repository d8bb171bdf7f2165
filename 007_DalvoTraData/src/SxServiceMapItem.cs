/*
 * Pairs a service and a technology name with a library number.
 */
using System;
using DalvoTra.Utils;

namespace DalvoTra.Data
{
	public struct SxServiceMapItem
	{
		public string	m_Service;
		public string	m_Technology;
		public Int32	m_LibNum;
	}
}
