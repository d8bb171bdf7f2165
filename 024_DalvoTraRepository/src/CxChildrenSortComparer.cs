/*
 * Orders repository objects for sorting siblings, putting values CxUtils.IsNull reports as null
 * after all others. Children of one parent that declares a sort order are compared property by
 * property in the parent's listed directions, and ties fall back to a case-insensitive name
 * comparison. Objects with the same parent, including two with no parent, compare by their Order
 * value when that parent has no declared order. Objects under different parents compare by name.
 * The shared Default instance holds no state.
 */
using System;
using System.Collections;

using DalvoTra.Utils;

namespace DalvoTra.Repository {
  public class CxChildrenSortComparer : IComparer {
    static public CxChildrenSortComparer Default = new CxChildrenSortComparer();

    public int Compare(object x, object y) {
      if (x == y)
        return 0;

      if (CxUtils.IsNull(x) && CxUtils.IsNull(y))
        return 0;

      if (!CxUtils.IsNull(x) && CxUtils.IsNull(y))
        return -1;

      if (CxUtils.IsNull(x) && !CxUtils.IsNull(y))
        return 1;

      if (x is CxRepositoryObject && y is CxRepositoryObject) {
        CxRepositoryObject xObj = (CxRepositoryObject)x;
        CxRepositoryObject yObj = (CxRepositoryObject)y;

        if (( xObj.Parent != null && yObj.Parent != null) &&
            (xObj.Parent == yObj.Parent) && xObj.Parent.IsChildrenHaveSortOrder) {
          

          int result = 0;

          string[] propNames = xObj.Parent.ChildrenSortPropertyNames;
          NxSortDirection[] propDirs = xObj.Parent.ChildrenSortPropertyDirections;

          // Walks the names and directions in step and stops at the shorter array. The first
          // property pair that differs decides the result, and any direction other than Ascending
          // negates it, so a result of 1 becomes -1.
          for (int i = 0; (i < propNames.Length) &&
               (i < propDirs.Length); i++) {
            CxAbstractProperty prop1 = xObj.FindProperty(propNames[i]);
            CxAbstractProperty prop2 = yObj.FindProperty(propNames[i]);

            // If either object lacks the property, result keeps its 0 and the next property is
            // tried.
            if ((prop1 != null) && (prop2 != null))
              result = prop1.CompareForSort(prop2.Value);

            if (result != 0) {
              if (propDirs[i] != NxSortDirection.Ascending)
                return -result;
              else
                return result;
            }
          }

          // Reached only when every listed property ties or is missing.
          return CaseInsensitiveComparer.Default.Compare(xObj.Name, yObj.Name);

        }
        else if (xObj.Parent == yObj.Parent)
          return xObj.Order.CompareTo(yObj.Order);
        else
          return CaseInsensitiveComparer.Default.Compare(xObj.Name, yObj.Name);

      }

      return -1;
    }
  }
}
