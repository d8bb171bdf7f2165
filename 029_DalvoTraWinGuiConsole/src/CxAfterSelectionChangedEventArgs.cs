/*
 * Event data holding a list of changed objects and an NxChangedDirection value, both set once in
 * the constructor and exposed only through read-only properties.
 */
using System;
using System.Collections;

namespace DalvoTra.WinGuiConsole
   {

   public class CxAfterSelectionChangedEventArgs : EventArgs
      {

      #region Constructors/Destructors

      public CxAfterSelectionChangedEventArgs( IList             changedObjects, 
                                               NxChangedDirection changedDirection )
         {
         // The list reference is kept as passed, so later changes the caller makes to that list
         // show through ChangedObjects; a null list is accepted.
         m_ChangedObjects = changedObjects;
         m_ChangedDirection = changedDirection;
         }

      #endregion
      #region Properties

      public IList ChangedObjects
         {
         get 
            {
            return m_ChangedObjects;
            }
         }

      public NxChangedDirection ChangedDirection
         {
         get 
            {
            return m_ChangedDirection;
            }
         }

      #endregion
      #region Private Data

      private IList m_ChangedObjects;
      private NxChangedDirection m_ChangedDirection;
      #endregion
      }
   }
