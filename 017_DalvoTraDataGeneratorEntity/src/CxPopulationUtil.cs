/*
 * Declares an empty class that has only a parameterless constructor and holds no state or
 * behaviour.
 */
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.DataGenerator.Entity;
using System.Windows;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;




namespace DalvoTra.DataGenerator.Entity
{
    public class CxPopulationUtil
    {
        public CxPopulationUtil()
        {
        }
    }
}
