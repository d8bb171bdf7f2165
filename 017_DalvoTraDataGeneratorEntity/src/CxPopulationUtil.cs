using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.DataGenerator.Entity;
using System.Windows;
using DalvoTra.BaseEntityClasses.UI;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.Data;
using DalvoTra.Data.EasyDb;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.DataGenerator.Functions.Impl;




namespace DalvoTra.DataGenerator.Entity
{
    /// <summary>
    /// Holds no state and no members beyond the default constructor.
    /// </summary>
    public class CxPopulationUtil
    {
        public CxPopulationUtil()
        {
        }
    }
}
