/*
 * Container node in a database schema tree whose children are descriptions of the native record
 * sets registered on a connection. The connection comes from the parent, and only when the parent
 * is a CxRecordSetCatalogDescription. Any other parent leaves the node without children.
 */
using System;
using DalvoTra.Data.DbSchemaDescription;
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxRecordSetUserSchemaDescription:CxDbObjectDescription
    {
        /// <summary>
        /// Built with no name, null for the second base argument, and the Container object type.
        /// </summary>
        public CxRecordSetUserSchemaDescription(CxDbObjectDescription parent)
            :base(null, null, NxDbSchemaObjectType.Container, parent)
        {
           
        }

        /// <summary>
        /// Non-native record sets are skipped. Each child description is created with this node as
        /// its parent.
        /// </summary>
        protected override ArrayList LoadChilds()
        {
            ArrayList res =new ArrayList();
            if (Connection!=null)
            {
                foreach(CxAbstractRecordSet rs in Connection.RegisteredObjects)
                {
                    if (rs is CxAbstractNativeRecordSet)
                    {
                        res.Add(new CxRecordSetDescription((CxAbstractNativeRecordSet)rs, this));
                    }
                }

            }
            return res;
        }

        public CxAbstractNativeConnection Connection
        {
            get 
            {
                if (Parent is CxRecordSetCatalogDescription)
                {
                    return ((CxRecordSetCatalogDescription)Parent).Connection;
                }
                return null;
            }
        }

        /// <summary>
        /// Drops the first two template entries, or the only one when the template has length 1.
        /// For example, ["a","b","c"] gives ["c"] and ["a"] gives an empty array. A null or empty
        /// template also gives an empty array.
        /// </summary>
        protected override string[] GetNextLevelTemplate(string[] template)
        {
            string[] res = null;
            if (template == null || template.Length == 0)
            {
                res = new string[0];
            }
            else
            {
                int commandToChange = template.Length > 1 ? 2 : 1;
                res = new String[template.Length - commandToChange];
                Array.Copy(template, commandToChange, res, 0, res.Length);

            }
            return res;
        }
    }
}
