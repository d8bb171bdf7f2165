/*
 * Loads two embedded XML resources into static caches the first time a getter needs them. The
 * metadata resource fills the meta group list and per-group meta functions. The functions resource
 * fills named function-group lists, per-list function catalogues, template groups and a
 * type/kind/name template lookup. Each public getter calls its Read method first, and that method
 * does nothing once its caches exist, so the XML is parsed once per process and the results are
 * shared by all callers. Resource names are the namespace of MetaData or CxFunctionGroup followed
 * by the file name, so those types must share the resources' namespace.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using DalvoTra.Utils;
using System.IO;
using System.Xml.XPath;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxFunctionReader
	{
        #region Constants

        /// <summary>
        /// The "name" attribute, used both for group names and for meta function names.
        /// </summary>
        protected const string GROUP_NAME_ATTR = "name";
        protected const string DESCRIPTION_ATTR = "description";
        protected const string GROUP_ATTR = "groupName";
        protected const string TEXT_TO_INSERT_ATTR = "textToInsert";


        protected const string ROOT_GROUP = "Metadata";
        protected const string METADATA_RESOURCE_NAME = "metadata.xml";

        protected const string FUNCTION_RESOURCE_NAME = "functions.xml";

		protected const string GROUPS_TAG = "groupList";
		protected const string GROUP_TAG = "group";

		protected const string FUNCTIONS_TAG = "functionList";
		protected const string FUNCTION_TAG = "function";
        protected const string FUNCTION_NAME_TAG = "name";

        protected const string TAG_TEMPLATE_GROUP_LIST = "templateGroupList";
        protected const string TAG_TEMPLATE_GROUP = "templateGroup";
        protected const string TAG_TEMPLATE = "template";
        protected const string TAG_TEMPLATE_NAME = "name";


		#endregion
        #region Private Fields
        /// <summary>
        /// Maps a groupList's name attribute to an ArrayList of its CxFunctionGroup objects.
        /// </summary>
        public static Hashtable m_GroupList;
        /// <summary>
        /// Maps a groupList's name to an ArrayList of the CxFunctionDesc objects collected from all
        /// of that list's groups.
        /// </summary>
        public static Hashtable m_AllFunctions;
        /// <summary>
        /// CxTemplateGroup objects in document order.
        /// </summary>
        public static ArrayList m_TemplateGroups;
        /// <summary>
        /// A three-level lookup from type to kind to name to CxTemplate, filled as template groups
        /// and their templates are read.
        /// </summary>
        public static Hashtable m_Cache;
        /// <summary>
        /// One MetaData entry for each group element under every groupList of the metadata
        /// resource.
        /// </summary>
        public static ArrayList m_MetaGroupList;
        /// <summary>
        /// Maps a meta group name to an ArrayList of its MetaData function entries.
        /// </summary>
        public static Hashtable m_MetaFunctions;

        #endregion

        #region Public Methods
        public CxFunctionReader()
        {
        }

        /// <summary>
        /// Guarded by m_MetaGroupList being null, so the resource is parsed only until that list
        /// has been created.
        /// </summary>
        public static void ReadMetaData()
        {
            if (m_MetaGroupList == null)
            {
                Stream stream = null;
                XmlTextReader reader = null;
                XmlDocument doc = null;


                Type type = typeof(MetaData);
                stream = type.Assembly.GetManifestResourceStream(type.Namespace + "." + METADATA_RESOURCE_NAME);
                reader = new XmlTextReader(stream);
                doc = new XmlDocument();
                doc.Load(reader);
                m_MetaGroupList = new ArrayList();
                m_MetaFunctions = new Hashtable();
                // SelectNodes with a bare tag name matches only direct children of the element it
                // is called on.
                foreach (XmlElement fgl in doc.DocumentElement.SelectNodes(GROUPS_TAG))
                {
                    foreach (XmlElement node in fgl.SelectNodes(GROUP_TAG))
                    {
                        MetaData md = new MetaData();
                        md.name = CxXmlUtils.GetAttr(node, GROUP_NAME_ATTR);
                        // Every meta group is placed under the fixed "Metadata" group name.
                        md.groupName = ROOT_GROUP;
                        // Each group rescans the whole functionList, so the cost grows with groups
                        // times functions.
                        ReadMetaGroupFunctions(doc, md.name);
                        m_MetaGroupList.Add(md);

                    }
                    
                    
                }
            }
        }

        /// <summary>
        /// A repeated group name reuses its existing list, and entries are added only if
        /// list.Contains does not report them already present. A function joins a group when its
        /// groupName attribute equals that group's name exactly.
        /// </summary>
        protected static void ReadMetaGroupFunctions(XmlDocument doc, string groupName)
        {
            XmlNode node = doc.DocumentElement.SelectSingleNode(FUNCTIONS_TAG);
            ArrayList list = (ArrayList)m_MetaFunctions[groupName];
            if (list == null)
            {
                list = new ArrayList();
                m_MetaFunctions.Add(groupName, list);
            }
            foreach (XmlElement function in node.SelectNodes(FUNCTION_TAG))
            {
                if (groupName == CxXmlUtils.GetAttr(function, GROUP_ATTR))
                {
                    MetaData metaData = new MetaData();
                    metaData.name = CxXmlUtils.GetAttr(function, GROUP_NAME_ATTR);
                    metaData.description = CxXmlUtils.GetAttr(function, DESCRIPTION_ATTR);
                    metaData.textToInsert = CxXmlUtils.GetAttr(function, TEXT_TO_INSERT_ATTR);
                    metaData.groupName = CxXmlUtils.GetAttr(function, GROUP_ATTR);
                    if (!list.Contains(metaData))
                    {
                        list.Add(metaData);
                    }
                   
                }
            }
        }

        

        /// <summary>
        /// Returns null for a group name with no entry.
        /// </summary>
        public static IList GetMetaFunctions(string groupName)
        {
            ReadMetaData();
            return (IList)m_MetaFunctions[groupName];
        }
        public static IList GetMetaGroups()
        {
            ReadMetaData();
            return m_MetaGroupList;
        }


        /// <summary>
        /// The functions resource is parsed only when the group list or the template groups are
        /// still missing. Each later block runs only when its own cache is null, which implies the
        /// document was loaded.
        /// </summary>
        protected static void ReadResource()
        {
            Stream stream = null;
            XmlTextReader reader = null;
            XmlDocument doc =null;
            if (m_GroupList == null || m_TemplateGroups == null)
            {
                Type type = typeof(CxFunctionGroup);
                
                string[] aa = type.Assembly.GetManifestResourceNames();
                stream = type.Assembly.GetManifestResourceStream(type.Namespace + "." + FUNCTION_RESOURCE_NAME);
                reader = new XmlTextReader(stream);
                doc = new XmlDocument();
                doc.Load(reader);
            }

            
            if (m_GroupList == null)
            {
                m_GroupList = new Hashtable();
                m_AllFunctions = new Hashtable();
                // Each groupList's name attribute becomes a key. A repeated name makes
                // Hashtable.Add throw ArgumentException.
                foreach (XmlElement fgl in doc.DocumentElement.SelectNodes(GROUPS_TAG))
                {
                    string groupName = CxXmlUtils.GetAttr(fgl, GROUP_NAME_ATTR);
                    ArrayList fgs = new ArrayList();
                    foreach (XmlElement node in fgl.SelectNodes(GROUP_TAG))
                    {
                        CxFunctionGroup cfg = new CxFunctionGroup(node);
                        ReadGroupFunctions(doc, cfg, groupName);
                        fgs.Add(cfg);
                    }
                    m_GroupList.Add(groupName, fgs);
                }
           }

            // Must exist before the template loop, because AddTemplateToHashTable writes into it.
            if (m_Cache == null)
            {
                m_Cache = new Hashtable();
            }

            if (m_TemplateGroups == null)
            {
                m_TemplateGroups = new ArrayList();
                XmlNode tgl = doc.DocumentElement.SelectSingleNode(TAG_TEMPLATE_GROUP_LIST);

                foreach (XmlElement tg in tgl.SelectNodes(TAG_TEMPLATE_GROUP))
                {
                    CxTemplateGroup template = new CxTemplateGroup(tg);
                    // The template group itself is cached under its own type, kind and name before
                    // its member templates are added.
                    AddTemplateToHashTable(template);
                    ReadGroupTemplates(tg, template);
                    m_TemplateGroups.Add(template);
                }
            }



        }
        /// <summary>
        /// Only reads the cache and does not trigger loading. It returns null until some getter has
        /// run ReadResource, and it also returns null when any of the three levels is missing.
        /// </summary>
        public static CxTemplate GetTemplate(string type, string kind, string name)
        {
            CxTemplate res = null;
            if (m_Cache != null)
            {
                Hashtable typehash = (Hashtable)m_Cache[type];
                if(typehash!=null)
                {
                    Hashtable kindHash = (Hashtable)typehash[kind];
                    if(kindHash != null)
                    {
                        res = (CxTemplate)kindHash[name];
                    }
                }

            }
            return res;
        }
        /// <summary>
        /// A null template is ignored. The first template registered for a type, kind and name
        /// wins, and later ones with the same three keys are silently dropped.
        /// </summary>
        protected static void AddTemplateToHashTable(CxTemplate template)
        {
            if (template == null)
                return;

            string type = template.Type;
            string kind = template.Kind;
            string tname = template.Name;

            Hashtable typehash = (Hashtable)m_Cache[type];
            Hashtable kindHash = null;
            if (typehash == null)
            {
                typehash = new Hashtable();
                m_Cache.Add(type, typehash);
            }

            kindHash = (Hashtable)typehash[kind];
            if (kindHash == null)
            {
                kindHash = new Hashtable();
                typehash.Add(kind, kindHash);
            }
            if(!kindHash.Contains(tname))
            {
                kindHash.Add(tname, template);
            }
           
        }
        /// <summary>
        /// Templates are added in AvailableList order. Each listed name is matched against every
        /// template element's name attribute, so a name matching several elements adds each of
        /// them.
        /// </summary>
        protected static void ReadGroupTemplates(XmlNode node, CxTemplateGroup group)
        {
            foreach (string template in group.AvailableList)
            {
                foreach (XmlElement templateNode in node.SelectNodes(TAG_TEMPLATE))
                {
                    if (template == CxXmlUtils.GetAttr(templateNode, TAG_TEMPLATE_NAME))
                    {
                        CxTemplate cfd = new CxTemplate(templateNode);
                        group.AddTemplateInGroup(cfd);
                        AddTemplateToHashTable(cfd);

                    }
                }
            }
        }
        /// <summary>
        /// All groups in one groupList share one catalogue list, and a function already in it is
        /// not added twice according to list.Contains.
        /// </summary>
        protected static void ReadGroupFunctions(XmlDocument doc, CxFunctionGroup group, string groupListsName)
        {
            XmlNode node = doc.DocumentElement.SelectSingleNode(FUNCTIONS_TAG);
            ArrayList list = (ArrayList)m_AllFunctions[groupListsName];
            if (list == null)
            {
                list = new ArrayList();
                m_AllFunctions.Add(groupListsName, list);
            }
            if (!group.IncludeAllFunction)
            {
                // Functions are added in AvailableFunctions order. A listed name with no matching
                // function element is silently skipped.
                foreach (string funcName in group.AvailableFunctions)
                {
                    foreach (XmlElement function in node.SelectNodes(FUNCTION_TAG))
                    {
                        if (funcName == CxXmlUtils.GetAttr(function, FUNCTION_NAME_TAG))
                        {
                            CxFunctionDesc cfd = new CxFunctionDesc(function);
                            group.AddFunctionInGroup(cfd);
                            if (!list.Contains(cfd))
                            {
                                list.Add(cfd);
                            }
                        }
                    }
                }
            }
            else
            {
                // With IncludeAllFunction set, every child of functionList is taken, without any
                // name filter.
                foreach (XmlElement function in node)
                {
                    CxFunctionDesc cfd = new CxFunctionDesc(function);
                    group.AddFunctionInGroup(cfd);
                    if (!list.Contains(cfd))
                    {
                        list.Add(cfd);
                    }
                }
            }
        }
        

        
        #endregion
        public static IList GetTemplateGroups()
        {
            ReadResource();
            return m_TemplateGroups;
        }
		/// <summary>
		/// Defaults to the "Advanced Functions" group list, and returns null if the resource has no
		/// list by that name.
		/// </summary>
		public static IList GetFunctionGroups()
		{
			ReadResource();
			return GetFunctionGroups("Advanced Functions");
		}

        /// <summary>
        /// Returns null for an unknown groupList name.
        /// </summary>
        public static IList GetFunctionGroups(string groupName)
        {
			ReadResource();
            return (IList)m_GroupList[groupName];
        }
		
		/// <summary>
		/// Defaults to the "Advanced Functions" catalogue, and returns null if the resource has no
		/// list by that name.
		/// </summary>
		public static IList GetAllFunctions()
		{
			ReadResource();
			return GetAllFunctions("Advanced Functions");
		}
		
		/// <summary>
		/// Returns null for an unknown groupList name.
		/// </summary>
		public static IList GetAllFunctions(string groupName)
		{
			ReadResource();
			return (IList)m_AllFunctions[groupName];
		}
    }
}
