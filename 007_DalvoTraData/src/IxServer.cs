/*
 * Describes one database server dialect for the connections that use it. It gives the quote
 * characters, the name separator and the case sensitivity of each name level. It says how catalog,
 * owner and table names combine, compare and reduce. It builds SQL text for metadata lookups,
 * whole-storage reads, deletes and truncates, and for creating storages and constraints. Every
 * builder returns a string. Type members map between native type names, logical types, DbType and
 * .NET types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace DalvoTra.Data
{
	public interface IxServer
	{	
		#region Access to servers properties

		string						ServerType								{get;}
		string						ServerTyperMNE							{get;}

		string						ServerVersion							{get;}
		/// <summary>
		/// Characters placed on the left and right of a name; Separator goes between name parts.
		/// </summary>
		char					LeftQuote								{get;}
		char					RightQuote								{get;}
		char					Separator								{get;}
		/// <summary>
		/// One case-sensitivity flag for each name level, from catalog down to column.
		/// </summary>
		bool						IsCatalogCaseSensitive					{get;}
		bool						IsOwnerCaseSensitive					{get;}
		bool						IsTableCaseSensitive					{get;}
		bool						IsColumnCaseSensitive					{get;}
		string[]					AlternativeOwners						{get;}
		#endregion
		#region Work with names
		/// <summary>
		/// Combines catalog, owner and table into one encoded name; EncodedToPhysicalName takes
		/// such an encoded name.
		/// </summary>
		string					EncodeTableName							(string catalog, string owner, string table);
		string					EncodedToPhysicalName					(string encodedName);
		bool						IsEqualOwners							(string owner1, string owner2);
		bool						IsEqualCatalogs							(string catalog1, string catalog2);
		bool						IsEqualTables							(string table1, string table2);
		string					ReduceOwner								(string owner);
		string					ReduceCatalog							(string catalog);
		string					ReduceTables							(string catalog);
		string					WrapColumnName							(string columnName);
		string					WrapStorageName							(string storageName);
		string 					UnWrapStorageName						(string storageName);
		#endregion
		#region Query preparation
		string					BuildTestQuery							();
		/// <summary>
		/// Each Bulk builder takes arrays in place of the single names its non-bulk counterpart
		/// takes.
		/// </summary>
		string					BuildBulkForeignKeyConstraintInfoQuery	(string[] pkTableCatalogs,
			string[] pkTableSchemas,
			string[] pkTableNames,
			string[] fkTableCatalogs,
			string[] fkTableSchemas,
			string[] fkTableNames);
		string					BuildForeignKeyConstraintInfoQuery		(string pkTableCatalog,
			string pkTableSchema,
			string pkTableName,
			string fkTableCatalog,
			string fkTableSchema,
			string fkTableName);
		string					BuildBulkConstraintsInfoQuery			(string[] constraintCatalogs,
			string[] constraintSchemas,
			string[] tableCatalogs,
			string[] tableSchemas,
			string[] tableNames,
			string[] constraintNames,
			string[] constraintTypes);
		string					BuildConstraintsInfoQuery				(string constraintCatalog,
			string constraintSchema,
			string tableCatalog,
			string tableSchema,
			string tableName,
			string constraintName,
			string constraintType);
		string					BuildCheckConstraintsInfoQuery			(string constraintCatalog,
			string constraintSchema,
			string constraintName);
		string					BuildBulkConstraintColumnInfoQuery		(string[] tableCatalogs,
			string[] tableSchemas,
			string[] tableNames,
			string[] constraintCatalog,
			string[] constraintSchema,
			string[] constraintName);
		string					BuildConstraintColumnInfoQuery			(string tableCatalog,
			string tablerSchema,
			string tableName,
			string columnName,
			string constraintCatalog,
			string constraintSchema,
			string constraintName);
		string					BuildBulkColumnInfoQuery				(string[] tableCatalog,
			string[]tableSchema,
			string[] tableName);
		string					BuildColumnInfoQuery					(string tableCatalog,
			string tableSchema,
			string tableName,
			string columnName);
		string					BuildTablesInfoQuery					(string tableCatalog,
			string userSchemaName);
		string					BuildUserSchemasInfoQuery				(string catalogName);	
		string					BuildTypesQuery							();
		string					BuildCatalogQuery						();

		string					BuildDefaultUserQuery					();
		string					BuildWholeStorageQuery					(string storageName);
		string					BuildStorageStructureQuery				(string storageName);
		string					BuildStorageColumnInfoQuery				(string storageName);
		string					BuildDeleteStatement					(string storageName);
		string					BuildTruncateStatement					(string storageName);
		#endregion
		#region Storage constructors
		/// <summary>
		/// The storage constructors return statement text for a column type, table creation, drop,
		/// primary key, unique constraint and foreign key.
		/// </summary>
		string					BuildColumnType							(CxColumn column);
		string					BuildCreateStorage						(string			storageName,
			ICollection		columns);
		/// <summary>
		/// Overload of BuildCreateStorage that also receives a collection of servers.
		/// </summary>
		string					BuildCreateStorage						(string			storageName,
			ICollection		columns,
			ICollection		servers);
		string					BuildDropStorage						(string	storageName);
		string					BuildCreateStoragePk					(string			storageName,
			ICollection		pkColumns);
		string					BuildCreateStorageUnique				(string storageName,
			ICollection uniqueColumns);
		/// <summary>
		/// Takes the foreign-key columns of the child storage and the primary-key columns of the
		/// parent storage.
		/// </summary>
		string					BuildCreateStorageFk					(string			fkStorageName,
			string		pkStorageName,
			ICollection	fkColumns,
			ICollection	pkColumns);
		#endregion
		CxColumn				ConvertToNativeColumn					(IxField		column);
		CxColumn				ConvertToNativeColumn					(IxField		column,
			IxServer		fromServer);	
		
		bool					IsColMapDemanding						{get;}
		string					TransformQuery							(string			query,
			ICollection		fetchedColumns);
		string 					IsStorageExistsStatement				(string strorageName);
		string					GetMaxColumnValueStatement				(string			storageName,
			string		columnName);
		string					RecordCountStatement					(string			storageName);
		// type convertion
		NxLogicalDataType	ToLogicalDataType						(string strType);
		DbType					ToDbType								(IxField field);
		object 					ToCSharpType							(object			val,
			IxField		field);
		Type					ToCShartType							(IxField		field);

		string PrepareSQLStr (string str);
		bool IsValidServerVersion ();

	}
}
