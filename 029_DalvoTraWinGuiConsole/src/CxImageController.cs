/*
 * Merges images from many separate ImageLists into one shared ImageList and translates each source
 * index into its position in the merged list. Each source is copied once, the first time it is
 * asked for, and its index map is cached under a key, so later calls only look up. A source is
 * found either by loading a Form type by assembly and class name and reading its image-list field
 * by reflection, or from a live owner object and its ImageList. Dispose releases the merged list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;

using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
	public class CxImageController
	{
        /// <summary>
        /// Name of a public static property looked up on the form type and its bases. If it is
        /// found, its value is used instead of creating a new form, and that instance is not
        /// disposed.
        /// </summary>
        public const string INSTANCE_FIELD_NAME = "Instance";

        protected ImageList m_ImageList = new ImageList();

		// key   : (S) assembly-folder + assembly-name + class-name + imagelist name
		// value : Hashtable key   : (I)original index
		//                   value : (I)new index
		protected Hashtable m_MapList = new Hashtable();


		public CxImageController()
		{
			// Magenta pixels in added images are drawn as transparent.
			m_ImageList.TransparentColor = Color.Magenta;
		}

		public virtual void Dispose()
		{
			if (m_ImageList != null)
			{
				m_ImageList.Dispose();
				m_ImageList = null;
			}
		}

        public int GetImageIndex(string assemblyFolder, string assemblyName, string formClassName, string imageListName, int index)
		{
			int res = -1;

			// A negative index returns -1 at once, before anything is loaded or cached.
			if (index < 0)
			{
				return res;
			}

			string key = GetKey(assemblyFolder, assemblyName, formClassName, imageListName);

			Hashtable map;
			if (m_MapList.ContainsKey(key))
			{
				map = (Hashtable)m_MapList[key];
			}
			else
			{
				map = new Hashtable();

				// The map is cached before loading. If the type, form, field or image list cannot
				// be found, the empty map stays cached and every later call for this key returns
				// -1 without retrying.
				m_MapList.Add(key, map);

				Type t = CxUtils.GetType(assemblyFolder, assemblyName, formClassName);

				if (t != null)
				{
					Object form = null;
					bool isDisposableForm = true;
                    PropertyInfo pi = null;
                    // Walks up from the type and stops at Form, so an Instance property declared
                    // on Form or its bases is never considered.
                    for (Type curt = t; pi==null && curt != null && curt != typeof(Form); curt = curt.BaseType)
                    {
                        pi = curt.GetProperty(INSTANCE_FIELD_NAME, BindingFlags.Public | BindingFlags.Static);
                    }
					if (pi != null)
					{
						form = pi.GetValue(null, null);
						isDisposableForm = false;
					}
					else
					{
                        form = CxUtils.CreateInstance(t);
					}

					if (form != null && form is Form)
					{
						FieldInfo fi = form.GetType().GetField(imageListName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
						if (fi != null)
						{
							Object imagelistObj = fi.GetValue(form);
							if (imagelistObj != null && imagelistObj is ImageList)
							{
								ImageList imageList = (ImageList)imagelistObj;

								// Images are appended in order, so entry i maps to the merged
								// position. For example, with 5 images already merged, source
								// images 0..2 map to 5..7.
								for (int i = 0; i < imageList.Images.Count; i++)
								{
									m_ImageList.Images.Add(imageList.Images[i]);
									map.Add(i, m_ImageList.Images.Count - 1);
								}
							}
						}

						// Only a form this method created is disposed. A shared Instance is left
						// alive.
						if (isDisposableForm)
						{
							CxUtils.DisposeObject(form);
						}
					}
				}
			}
			
			if (map.ContainsKey(index))
			{
				res = (int)map[index];
			}

			return res;
		}

		public int GetImageIndex(object imageListOwner, ImageList imageList, string imageListName, int index)
		{
			int res = -1;

			if (index < 0 || imageListOwner == null || imageList == null)
			{
				return res;
			}

			string key = GetKey(imageListOwner, imageList, imageListName);

			Hashtable map;
			if (m_MapList.ContainsKey(key))
			{
				map = (Hashtable)m_MapList[key];
			}
			else
			{
				map = new Hashtable();

				m_MapList.Add(key, map);

				for (int i = 0; i < imageList.Images.Count; i++)
				{
					m_ImageList.Images.Add(imageList.Images[i]);
					map.Add(i, m_ImageList.Images.Count - 1);
				}
			}
			
			if (map.ContainsKey(index))
			{
				res = (int)map[index];
			}

			return res;
		}
		
		protected string GetKey(string assemblyFolder, string assemblyName, string formClassName, string imageListName)
		{
            // The folder and assembly name are lowercased so they match regardless of case, but
            // the class and list names keep their case. The parts are joined with no separator.
            return CxUtils.Nvl(assemblyFolder).ToLower() + CxUtils.Nvl(assemblyName).ToLower() + formClassName + imageListName;
		}

		protected string GetKey(object owner, ImageList imageList, string imageListName)
		{
            // The key uses the owner's assembly and full type name plus the list name, not the
            // ImageList object. Two owners of the same type therefore share one map even when
            // their lists differ.
            return owner.GetType().Assembly.GetName().Name + "_" + owner.GetType().FullName + "_" + CxUtils.Nvl(imageListName, "");
		}

		public ImageList ImageList
		{
			get
			{
				return m_ImageList;
			}
		}
	}
}
