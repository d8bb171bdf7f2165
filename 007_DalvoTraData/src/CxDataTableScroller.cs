/*
 * Walks a DataTable row by row and, for each row, walks linked child tables in step, raising
 * callbacks so a caller can handle nested parent-child data. Scroll runs on the root table and
 * calls ScrollByParent on every child for each root row. ScrollByParent finds the child rows whose
 * link columns equal the parent row and recurses into their own children. Each child keeps its
 * position between parent rows and searches only near it, so child tables must be sorted on their
 * link columns in the parent's order. One Stack is passed to every callback so a level can push
 * values that deeper levels see.
 */
namespace DalvoTra.Data
{
	using System;
	using System.Data;
	using System.Collections;


	/// <summary>
	/// Summary description for CxDataTableScroller.
	/// </summary>
	///
	public class CxDataTableScroller
	{
		// interfaces
      public interface IxLink
      {
         /// <summary>
         /// Returns 0 when the child row belongs to the parent row, a negative value when the
         /// parent key sorts before the child key and a positive value when it sorts after;
         /// ScrollByParent steers its search by this sign.
         /// </summary>
         int Compare(DataRow parentRow, DataRow childRow);
      }
      
      // delegates
      public delegate void DxOnRowPositioned(DataRow row, Stack stack);
      public delegate void DxOnAfterRowScrolled(Stack stack);


      public DxOnRowPositioned OnRowPositioned
      {
         get
         {
            return m_OnRowPositioned; 
         }
         set
         {
            m_OnRowPositioned = value;
         }
      }

      public DxOnAfterRowScrolled OnAfterRowScrolled
      {
         get
         {
            return m_OnAfterRowScrolled;
         }
         set
         {
            m_OnAfterRowScrolled = value;
         }
      }

	
     
      public class CxLink : IxLink
      {
         int[] m_ParentIndexes;
         int[] m_ChildrenIndexes;
         public CxLink(DataTable parentTable, string[] parentColumns, DataTable childTable, string[] childColumns)
         {
            m_ParentIndexes = new int[parentColumns.Length];
            m_ChildrenIndexes = new int[childColumns.Length];
            for(int i = 0; i!=parentColumns.Length; i++)
            {
               m_ParentIndexes[i] = parentTable.Columns[parentColumns[i]].Ordinal;
            }
            for(int i = 0; i!=childColumns.Length; i++)
            {
               m_ChildrenIndexes[i] = childTable.Columns[childColumns[i]].Ordinal;
            }
         }
         public int Compare(DataRow parentRow, DataRow childRow)
         {
            int ret = 0;
            for( int i = 0; i!=m_ParentIndexes.Length; i++ )
            {
               object parentObj = parentRow[m_ParentIndexes[i]];
               object childObj = childRow[m_ChildrenIndexes[i]];

               // Two DBNull.Value entries are the same object and so count as equal; a DBNull on
               // one side sorts first, so a null parent key gives -1 and a null child key gives 1.
               if(parentObj!=childObj)
               {
                  if(parentObj == DBNull.Value)
                     ret = -1;
                  else if(childObj == DBNull.Value)
                     ret = 1;
                  else
                     ret = ((IComparable)parentObj).CompareTo(childObj);
                  
                  // The first differing column pair decides the result; later columns matter only
                  // while earlier ones tie.
                  if(ret!=0)
                     break;
               }
            }
            return ret;
         }
      }

      DataTable m_Table;
      CxDataTableScroller m_ParentScroller;
      ArrayList m_Links = new ArrayList();
      ArrayList m_Childen = new ArrayList();
      DxOnRowPositioned m_OnRowPositioned;
      DxOnAfterRowScrolled m_OnAfterRowScrolled;
      int m_CurrentIndex;

      protected DataRow CurrentRow
      {
         get
         {
            return m_Table.Rows[m_CurrentIndex];
         }
      }

      public CxDataTableScroller(DataTable dt)
      {
         m_Table = dt;
      }

      /// <summary>
      /// m_Childen and m_Links are parallel lists, so the child at index i is matched through the
      /// link at index i; the parent reference is needed because ScrollByParent reads the parent's
      /// current row.
      /// </summary>
      public void AddChildScroller(CxDataTableScroller childScroller, IxLink link)
      {
         m_Childen.Add(childScroller);
         m_Links.Add(link);
         childScroller.m_ParentScroller = this;
      }

      public void AddChildScroller(CxDataTableScroller childScroller, string[] parentColumns, string[] childrenColumns)
      {
         CxLink link = new CxLink(m_Table, parentColumns, childScroller.m_Table, childrenColumns);
         AddChildScroller(childScroller, link);
      }


      public void Scroll()
      {
         Stack curStirngs = new Stack(5);
         m_CurrentIndex = 0;
         while(m_CurrentIndex!=m_Table.Rows.Count)
         {
            // Emptied at each root row, so values pushed for one root row never reach the next.
            curStirngs.Clear();
            //---------------------------------------------
            if(m_OnRowPositioned!=null) 
               m_OnRowPositioned(CurrentRow, curStirngs);

            for(int i = 0; i!=m_Childen.Count; i++)
            {
               CxDataTableScroller child = (CxDataTableScroller)m_Childen[i];
               IxLink link = (IxLink)m_Links[i];
               child.ScrollByParent(link, curStirngs);
            }

            if(m_OnAfterRowScrolled!=null) 
               m_OnAfterRowScrolled(curStirngs);

            // increment index
            m_CurrentIndex++;
         }
      }

      void ScrollByParent(IxLink parentLink, Stack stack)
      {
         DataRow parentRow = m_ParentScroller.CurrentRow;
         int compare;
         int i = m_CurrentIndex;
         bool equal = false;
         int step;
         while(i>=0 && i<m_Table.Rows.Count)
         {
            compare = parentLink.Compare(parentRow, m_Table.Rows[i]);
            if(compare==0)
            {
               m_CurrentIndex = i;
               equal = true;
            }
            // While i is not past m_CurrentIndex the search walks back to the first matching row;
            // while child keys sort before the parent key, it walks forward.
            step = (i-m_CurrentIndex);
            // Example with child keys 1,2,2,3, position 0 and parent key 2: index 0 compares
            // greater, so i moves to 1; index 1 matches and becomes current, i steps back to 0,
            // which compares greater with a negative step, so the search stops with index 1 as the
            // first match.
            if(compare<=0 && step<=0)
            {
               i--;
            }
            else if(compare>0 && step>=0)
            {
               i++;
            }
            else
            {
               break;
            }
         }

         
         // No child row matches, so no callbacks run and the child's position is left where it
         // was.
         if(!equal) return;

         int startCount;
         // Visits each consecutive matching row; afterwards the position is just past the last
         // match, where the next parent row's search starts.
         while(m_CurrentIndex<m_Table.Rows.Count && parentLink.Compare(parentRow, CurrentRow)==0)
         {
            // Records the stack depth so whatever this row's callbacks left pushed is popped
            // afterwards, leaving only the parent levels' entries for the next sibling row.
            startCount = stack.Count;

            if(m_OnRowPositioned!=null) 
               m_OnRowPositioned(m_Table.Rows[m_CurrentIndex], stack);

            for(i = 0; i!=m_Childen.Count; i++)
            {
               CxDataTableScroller child = (CxDataTableScroller)m_Childen[i];
               IxLink link = (IxLink)m_Links[i];
               child.ScrollByParent(link, stack);
            }

            if(m_OnAfterRowScrolled!=null) 
               m_OnAfterRowScrolled(stack);

            startCount = stack.Count-startCount;
            for(i = startCount; i>0; i--)
            {
               stack.Pop();
            }

            // increment index
            m_CurrentIndex++;
         }
      }


	}
}
