/*
 * Oracle dialect that reports ORACLE9 as its type, uses char_length as its character length column
 * name and sets its version to 9.
 */
using System;
using DalvoTra.Data.NetProvider;
namespace DalvoTra.Data.Servers {
	/// <summary>
	/// Oracle 9 server dialect.
	/// </summary>
	public class CxOracle9Server: CxOracleServer
	{
        #region Properties
        public override String ServerType {
            get {
                return "ORACLE9";
            }
        }
        #endregion
        #region Protected members
        protected override String CharLengthColumnName {
            get {
                return "char_length";
            }
        }
        #endregion

        #region Constructors
        public CxOracle9Server(CxAbstractConnection connection):base(connection)
		{
			m_ServerVersion = "9";
		}
        #endregion
        #region Methods
        #region Utility methods
        public override bool IsValidServerVersion() {
            // Accepts a server whose GetVersionServer value exceeds 8: 9 or later passes, and 8
            // fails.
            return GetVersionServer() > 8;
        }
        #endregion
        #endregion
	}
}
