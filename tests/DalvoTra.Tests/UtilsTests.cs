/*
 * Tests of the connection-string helpers, of a resource message's round trip through binary
 * serialization, and of a registration check without a valid key. None of them needs a database,
 * so the class takes no fixture.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BrireTor;
using DalvoTra.Utils;
using Xunit;

namespace DalvoTra.Tests
{
	public class UtilsTests
	{
		/// <summary>
		/// The type is read from the Provider value. Jet counts as Access unless Extended
		/// Properties names text. An unknown provider or an empty string falls back to OleDB.
		/// </summary>
		[Theory]
		[InlineData("Provider=SQLOLEDB;Data Source=127.0.0.1,14330;Initial Catalog=Repo;", NxConnectionType.Sql)]
		[InlineData("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=c:\\repo.mdb;", NxConnectionType.Access)]
		[InlineData("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=c:\\data;Extended Properties=\"text\";", NxConnectionType.Text)]
		[InlineData("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=c:\\repo.accdb;", NxConnectionType.Access2007)]
		[InlineData("Provider=MSDAORA;Data Source=orcl;", NxConnectionType.Oracle)]
		[InlineData("Provider=OraOLEDB.Oracle;Data Source=orcl;", NxConnectionType.Oracle)]
		[InlineData("Provider=IBMDADB2;Data Source=db;", NxConnectionType.DB2)]
		[InlineData("Provider=VFPOLEDB.1;Data Source=c:\\data;", NxConnectionType.FoxPro)]
		[InlineData("Provider=MSDASQL;DSN=x;", NxConnectionType.OleDB)]
		[InlineData("", NxConnectionType.OleDB)]
		public void ConnectionTypeIsReadFromTheProvider(string connectionString, NxConnectionType expected)
		{
			Assert.Equal(expected, CxUtils.GetConnectionType(connectionString));
		}

		[Fact]
		public void ConnectionParamsAreReadFromTheText()
		{
			string provider, database, datasource;
			NxConnectionType type;
			// Data Source comes out as the data source and Initial Catalog as the database.
			CxUtils.ExtractConnectionParams("Provider=SQLOLEDB;Data Source=srv;Initial Catalog=Repo;", out provider, out database, out datasource, out type);
			Assert.Equal(new object[] { "SQLOLEDB", "Repo", "srv", NxConnectionType.MSSQL }, new object[] { provider, database, datasource, type });
		}

		[Fact]
		public void SqlConnectionStringServesTheReaderAndSqlClient()
		{
			string oleDb = CxSqlUtils.GetConnectionString("srv,1433", "sa", "pw", "Repo", NxSqlAuthMode.Sql);
			Assert.Equal(NxConnectionType.MSSQL, CxUtils.GetConnectionType(oleDb));
			// With NoProvider, empty server and Windows authentication, the string has no Provider
			// key, uses (local) and asks for SSPI.
			string native = CxSqlUtils.GetConnectionString("", "", "", "", NxSqlAuthMode.Windows, NxConnectStringOptions.NoProvider);
			Assert.Equal("Data Source=(local);Integrated Security=SSPI;", native);
			// SqlConnectionStringBuilder throws ArgumentException on keywords SqlClient does not
			// know, such as Provider, so building it is the check.
			new System.Data.SqlClient.SqlConnectionStringBuilder(CxSqlUtils.GetConnectionString("s", "u", "p", "d", NxSqlAuthMode.Sql, NxConnectStringOptions.NoProvider));
		}

		[Fact]
		public void ResourceMessageKeepsItsParametersAcrossSerialization()
		{
			// Parameters are given as name and value pairs after the message key.
			ExResourceMsg msg = ExResourceMsg.CreateMessage("ENGINE_005", "BATCH_NAME", "b1", "PROJECT_NAME", "p1");
			msg.SetParameter("BATCH_NAME", "b2");
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			formatter.Serialize(stream, msg);
			stream.Position = 0;
			ExResourceMsg copy = (ExResourceMsg)formatter.Deserialize(stream);
			Assert.Equal("ENGINE_005", copy.MNE);
			// The message lists parameters in creation order and shows the value set later for
			// BATCH_NAME.
			Assert.Equal("MNE=ENGINE_005; \r\nBATCH_NAME=b2;PROJECT_NAME=p1;", copy.Message);
		}

		[Fact]
		public void RegistrationWithoutKeyIsRefused()
		{
			ZalveLin reg = new ZalveLin("Test Product Standard", null, new string[] { "Software", "DalvoTra", "Tests", "0" });
			// With no key stored, ValidateKey gives a negative result.
			Assert.True(reg.ValidateKey() < 0);
			Assert.NotEqual(0, reg.ValidateKey("ABCD-EFGH", "01234567890123456789"));
			// Registering a key that does not validate throws instead of storing it.
			Assert.Throws<EZalveLinError>(() => reg.Register("ABCD-EFGH", "01234567890123456789"));
		}
	}
}
