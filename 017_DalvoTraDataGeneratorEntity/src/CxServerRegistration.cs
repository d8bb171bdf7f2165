/*
 * Supplies the server product's details to a registration base class: its display and application
 * names, a registry path, the registration option and the single product type, with the name and
 * path tied to the assembly version.
 */
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.Utils;
using BrireTor;
using System;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxServerRegistration : PrileRexAppRegistration
    {
        public CxServerRegistration()
        {
        }

        protected override string GetAppNamePart()
        {
            return "GS DataGenerator " + GetAppVersion();
        }

        protected string GetAppVersion()
        {
            Version version = this.GetType().Assembly.GetName().Version;
            return version.Major.ToString() + "." + version.Minor.ToString();
        }

        public override string GetAppDisplayName()
        {
            return "GS DataGenerator";
        }

        protected override string[] GetRegistryPath()
        {
            return new String[] { "Software", "DalvoTra", "GS DataGenerator Server", GetAppVersion() };
        }

        public override NxRegistrationOptions GetRegistrationOptions(NxProductType productType, NxProductSubType subType)
        {
            return NxRegistrationOptions.FULL_KEY;
        }

        public override NxProductType[] GetProductTypes()
        {
            return new NxProductType[] { NxProductType.DG_SERVER };
        }

        /// <summary>
        /// Builds a fresh registration object on each read and returns its IsRegistered result.
        /// </summary>
        static public bool IsServerRegistered
        {
            get
            {
                CxServerRegistration registration = new CxServerRegistration();
                return registration.IsRegistered;
            }
        }
    }
}
