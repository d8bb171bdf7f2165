using System;
using System.Collections;

using DalvoTra.Utils;

namespace DalvoTra.Data.DbSchemaDescription
{
	/// <summary>
	/// Node of the schema description tree: schema, catalog, user schema, table or file, and the
	/// columns and constraints below them. A node created with a parent joins the parent's
	/// children at once; the children a node finds itself are loaded on first use by LoadChilds.
	/// </summary>
	public abstract class CxDbObjectDescription : CxAbstractDefinition, IDisposable
	{
		protected string m_Name;
		protected string m_Description;
		protected NxDbSchemaObjectType m_Type;
		protected CxDbObjectDescription m_Parent;
		/// <summary>
		/// Children; replaced by the list LoadChilds returns when they are loaded.
		/// </summary>
		protected ArrayList m_Childs = new ArrayList();
		protected bool m_IsLoaded = false;

		public CxDbObjectDescription(string name, string description, NxDbSchemaObjectType type, CxDbObjectDescription parent)
		{
			m_Name = name;
			m_Description = description;
			m_Type = type;
			m_Parent = parent;
			// Added to the list as it is, without loading the parent's children first; this is
			// how a bulk load fills a table that is not loaded yet.
			if (parent != null)
			{
				parent.m_Childs.Add(this);
			}
		}

		public CxDbObjectDescription(NxDbSchemaObjectType type, CxDbObjectDescription parent)
			: this(null, null, type, parent)
		{
		}

		/// <summary>
		/// Reads the children from the source. Null means the node has no children of its own and
		/// keeps the ones added to it.
		/// </summary>
		protected abstract ArrayList LoadChilds();

		/// <summary>
		/// The children, loaded on the first call and after IsLoaded is set to false.
		/// </summary>
		public IList GetChilds()
		{
			if (!m_IsLoaded)
			{
				ArrayList childs = LoadChilds();
				if (childs != null)
				{
					m_Childs = childs;
				}
				m_IsLoaded = true;
			}
			return m_Childs;
		}

		/// <summary>
		/// The template for the children of a child matched by the first level of the template:
		/// by default the children take one level, so the first element is dropped.
		/// </summary>
		protected virtual string[] GetNextLevelTemplate(string[] template)
		{
			if (template == null || template.Length <= 1)
			{
				return new string[0];
			}
			string[] nextTemplate = new string[template.Length - 1];
			Array.Copy(template, 1, nextTemplate, 0, nextTemplate.Length);
			return nextTemplate;
		}

		/// <summary>
		/// The first template element is compared with the name; an empty template matches.
		/// </summary>
		public virtual bool IsValid(string[] template, DxDbSchemaStringCompareMethod compareMethod)
		{
			return (template == null) || (template.Length == 0) || compareMethod(template[0], Name);
		}

		/// <summary>
		/// Descendants matching the template, one level of names per element (a table takes its
		/// name and type). For example a schema gives for {catalog, owner, table} the tables of
		/// that name. An element that is null or empty matches any name.
		/// </summary>
		public IList Search(string[] template, DxDbSchemaStringCompareMethod compareMethod)
		{
			if (template == null)
			{
				template = new string[0];
			}
			ArrayList result = new ArrayList();
			string[] nextTemplate = GetNextLevelTemplate(template);
			foreach (CxDbObjectDescription child in GetChilds())
			{
				if (child.IsValid(template, compareMethod))
				{
					if (nextTemplate.Length == 0)
					{
						result.Add(child);
					}
					else
					{
						result.AddRange(child.Search(nextTemplate, compareMethod));
					}
				}
			}
			return result;
		}

		public IList Search(string[] template)
		{
			return Search(template, DefaultCompareMethod);
		}

		/// <summary>
		/// The first descendant matching the template, or null.
		/// </summary>
		public CxDbObjectDescription SearchObject(string[] template, DxDbSchemaStringCompareMethod compareMethod)
		{
			IList found = Search(template, compareMethod);
			return found.Count > 0 ? (CxDbObjectDescription)found[0] : null;
		}

		public CxDbObjectDescription SearchObject(string[] template)
		{
			return SearchObject(template, DefaultCompareMethod);
		}

		/// <summary>
		/// Name of the nearest ancestor of the given type, or null.
		/// </summary>
		public string GetParentNameByType(NxDbSchemaObjectType type)
		{
			for (CxDbObjectDescription parent = Parent; parent != null; parent = parent.Parent)
			{
				if (parent.Type == type)
				{
					return parent.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// The parent's full name and the name joined with a dot; empty parts are left out.
		/// </summary>
		public virtual string GetFullName()
		{
			string parentName = Parent != null ? Parent.GetFullName() : null;
			if (CxUtils.IsEmpty(parentName))
			{
				return Name;
			}
			return CxUtils.IsEmpty(Name) ? parentName : parentName + "." + Name;
		}

		public virtual string GetDbSpecificFullName()
		{
			return GetFullName();
		}

		/// <summary>
		/// The names from below the root down to this node as one composed name.
		/// </summary>
		public virtual string GetEncodedName()
		{
			ArrayList names = new ArrayList();
			for (CxDbObjectDescription node = this; node.Parent != null; node = node.Parent)
			{
				names.Insert(0, node.Name);
			}
			return CxUtils.EncodeComposedName((string[])names.ToArray(typeof(string)));
		}

		/// <summary>
		/// The kind of the object in words.
		/// </summary>
		public virtual string GetBaseName()
		{
			switch (Type)
			{
				case NxDbSchemaObjectType.DBSchema:
					return "Schema";
				case NxDbSchemaObjectType.DBCatalog:
					return "Catalog";
				case NxDbSchemaObjectType.DBUserSchema:
					return "User Schema";
				case NxDbSchemaObjectType.DBTable:
					return "Table";
				case NxDbSchemaObjectType.DBConstraint:
					return "Constraint";
				default:
					return "Column";
			}
		}

		/// <summary>
		/// Forgets the children, so that they are loaded again.
		/// </summary>
		public virtual void ClearDescription()
		{
			m_Childs.Clear();
			m_IsLoaded = false;
		}

		public virtual void Dispose()
		{
			foreach (CxDbObjectDescription child in m_Childs)
			{
				child.Dispose();
			}
			ClearDescription();
		}

		public override string ToString()
		{
			return "Type = " + GetBaseName() + ", Name = " + Name;
		}

		/// <summary>
		/// The compare method of Search and SearchObject without one: the parent's, and names
		/// ignoring case at the root.
		/// </summary>
		public virtual DxDbSchemaStringCompareMethod DefaultCompareMethod
		{
			get
			{
				return Parent != null ? Parent.DefaultCompareMethod : CxDbStringCompareType.SimpleCaseUnsensitive;
			}
		}

		[AxDefinitionProperty]
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		[AxDefinitionProperty]
		public string Description
		{
			get { return m_Description; }
			set { m_Description = value; }
		}

		public NxDbSchemaObjectType Type
		{
			get { return m_Type; }
		}

		public CxDbObjectDescription Parent
		{
			get { return m_Parent; }
		}

		public IList Childs
		{
			get { return GetChilds(); }
		}

		public bool IsLoaded
		{
			get { return m_IsLoaded; }
			set { m_IsLoaded = value; }
		}

		/// <summary>
		/// The root of the tree, or null when the root is not a schema description.
		/// </summary>
		public CxSchemaDescription SchemaDescription
		{
			get
			{
				CxDbObjectDescription root = this;
				while (root.Parent != null)
				{
					root = root.Parent;
				}
				return root as CxSchemaDescription;
			}
		}

		public string FullName
		{
			get { return GetFullName(); }
		}

		public string DbSpecificFullName
		{
			get { return GetDbSpecificFullName(); }
		}

		public string EncodedName
		{
			get { return GetEncodedName(); }
		}
	}
}
