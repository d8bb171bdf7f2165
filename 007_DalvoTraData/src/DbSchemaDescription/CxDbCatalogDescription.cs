/*
 * Catalog node in a schema-description tree. Its children are user schemas, loaded from the writer
 * connection's schema info reader for this catalog's name.
 */
using System.Collections;
using System.Data;

namespace DalvoTra.Data.DbSchemaDescription
{
    public class CxDbCatalogDescription : CxDbObjectDescription
    {
        public CxDbCatalogDescription(string name, string description, CxDbObjectDescription parent)
            : base(name, description, NxDbSchemaObjectType.DBCatalog, parent)
        {
        }

        /// <summary>
        /// Without a reader the catalog gets exactly one schema child whose name, description and
        /// owner are null. Otherwise rows without SCHEMA_NAME are skipped, descriptions are always
        /// null, and the reader is closed even on error.
        /// </summary>
        protected override ArrayList LoadChilds()
        {
            ArrayList allSchemasInCatalog = new ArrayList();

            IDataReader reader = SchemaDescription.WriterConnection.OpenUserSchemasInfoReader(Name);
            if (reader == null)
            {
                allSchemasInCatalog.Add(new CxDbUserSchemaDescription(null, null, null, this));
                return allSchemasInCatalog;
            }

            try
            {
                CxDbObjectDescription parent = this;
                while (reader.Read())
                {
                    // The as-casts turn DBNull or non-string values into null.
                    string schemaName = reader["SCHEMA_NAME"] as string;
                    string description = null;
                    string owner = reader["SCHEMA_OWNER"] as string;
                    if (schemaName != null)
                        allSchemasInCatalog.Add(new CxDbUserSchemaDescription(schemaName, description, owner, parent));
                }
            }
            finally
            {
                reader.Close();
            }
            return allSchemasInCatalog;
        }

        public CxDbUserSchemaDescription GetUserSchema(string userSchemaName)
        {
            // A one-element template holding only the schema name is passed to the inherited
            // SearchObject, and the result is cast to the schema type.
            return (CxDbUserSchemaDescription)(SearchObject(
                new string[] {
                    userSchemaName
                }));
        }

        public IList UserSchemas
        {
            get
            {
                // Child schemas come from the inherited GetChilds, which uses LoadChilds above.
                return GetChilds();
            }
        }
    }
}
