/*
 * Holds a named group of function descriptions. The group is built either directly or from an XML
 * element: its attributes give the name, sort order and include flags, and its inner text is a
 * comma-separated list of allowed function names. AddFunctionInGroup admits a function only if its
 * name is allowed and not yet collected. When IncludeAllFunction is set, every name is allowed and
 * each admitted name is appended to AvailableFunctions. Reading FunctionList sorts the collected
 * list in place when Sort is "Asc" or "Desc".
 */
using System;
using System.Xml;
using System.Collections;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxFunctionGroup
    {
        protected const string SORT_ASC = "Asc";
        protected const string SORT_DESC = "Desc";
        
        protected const string NAME_TAG = "name";
        protected const string SORT_TAG = "sort";
        protected const string INCLUDE_ALL_TAG = "includeAll";
        protected const string INCLUDE_ONLY_USED_TAG = "includeOnlyUsed";

        protected string m_Name;
        protected bool m_IncludeAllFunction;
        protected bool m_IncludeOnlyUsedFunctions;
        protected string m_Sort = "";

        /// <summary>
        /// Stays an empty list when the XML inner text is empty. The first constructor replaces it
        /// with the caller's list, which AddFunctionInGroup may then append to.
        /// </summary>
        protected IList m_AvailableFunctions = new ArrayList();
        protected IList m_FunctionList = new ArrayList();

        private bool m_IsSorted;

        /// <summary>
        /// Leaves m_Sort as "", so FunctionList keeps insertion order.
        /// </summary>
        public CxFunctionGroup(string name, IList availableFunctionNames, bool includeAllFunction)
        {
            m_Name = name;
            m_AvailableFunctions = availableFunctionNames;
            m_IncludeAllFunction = includeAllFunction;
        }

        public CxFunctionGroup(XmlElement parent)
        {
            this.m_Name = CxXmlUtils.GetAttr(parent, NAME_TAG);
            this.m_Sort = CxXmlUtils.GetAttr(parent, SORT_TAG);
            string availableFuncString = parent.InnerText;
            if (!CxUtils.IsEmpty(availableFuncString))
            {
                this.m_AvailableFunctions = CxUtils.DecomposeWithSeparator(availableFuncString, ",");
            }
            // Only the exact value "Y" sets the flag; a missing attribute or any other value
            // leaves it false.
            if (CxXmlUtils.HasAttr(parent, INCLUDE_ALL_TAG) && CxXmlUtils.GetAttr(parent, INCLUDE_ALL_TAG) == "Y")
            {
                this.m_IncludeAllFunction = true;
            }
            if (CxXmlUtils.HasAttr(parent, INCLUDE_ONLY_USED_TAG) && CxXmlUtils.GetAttr(parent, INCLUDE_ONLY_USED_TAG) == "Y")
            {
                this.m_IncludeOnlyUsedFunctions = true;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public string Sort
        {
            get
            {
                return m_Sort;
            }
        }

        public bool IncludeAllFunction
        {
            get
            {
                return m_IncludeAllFunction;
            }
        }

        public bool IncludeOnlyUsedFunctions
        {
            get
            {
                return m_IncludeOnlyUsedFunctions;
            }
        }

        public IList AvailableFunctions
        {
            get
            {
                return m_AvailableFunctions;
            }
        }

        public IList FunctionList
        {
            get
            {
                // Sorting runs during the read and reorders m_FunctionList itself, so any list a
                // caller got earlier changes too.
                if (!m_IsSorted)
                {
                    if (this.Sort == SORT_ASC || this.Sort == SORT_DESC)
                        SortFunctions(this.Sort, ref m_FunctionList);
                }

                return m_FunctionList;
            }
        }

        /// <summary>
        /// With IncludeAllFunction every name passes. Otherwise the name must equal an entry of
        /// AvailableFunctions.
        /// </summary>
        public bool IsFunctionFromGroup(string functionName)
        {
            if (!IncludeAllFunction)
            {
                if (AvailableFunctions.IndexOf(functionName) == -1) return false;
            }
            return true;
        }
        /// <summary>
        /// A linear scan by name through FunctionList, which may sort the list as a side effect.
        /// </summary>
        public bool IsFunctionExists(string functionName)
        {
            foreach (CxFunctionDesc function in FunctionList)
            {
                if (function.Name == functionName) return true;
            }
            return false;
        }
        public void AddFunctionInGroup(CxFunctionDesc function)
        {
            // Duplicates by name are skipped silently, so the first description added under a name
            // wins.
            if (IsFunctionFromGroup(function.Name) && !IsFunctionExists(function.Name))
            {
                m_FunctionList.Add(function);
                if (IncludeAllFunction)
                {
                    m_AvailableFunctions.Add(function.Name);
                }
            }
        }

        /// <summary>
        /// Copies the list and sorts the copy using its first element as the comparer, so the
        /// elements must be CxFunctionDesc. It then clears the caller's list and refills it,
        /// reversed for Desc. If the comparer orders X, Y, Z, then Desc writes back Z, Y, X. Any
        /// other sortOrder writes the items back unsorted. An empty list is left untouched.
        /// </summary>
        public static void SortFunctions(string sortOrder, ref IList functionList)
        {
            if (functionList.Count > 0)
            {
                ArrayList functions = new ArrayList(functionList);

                if (sortOrder == SORT_ASC || sortOrder == SORT_DESC)
                    functions.Sort((CxFunctionDesc)functionList[0]);

                functionList.Clear();
                if (sortOrder == SORT_DESC)
                {
                    for (int i = functions.Count - 1; i >= 0; i--)
                        functionList.Add(functions[i]);
                }
                else
                {
                    for (int i = 0; i < functions.Count; i++)
                        functionList.Add(functions[i]);
                }
            }

        }
    }
}
