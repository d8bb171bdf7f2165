/*
 * Event data carrying an IxSelectable object and a multiple-selection flag. Handlers can swap the
 * object through the writable SelectedObject, and they can set the Cancel and Continue flags,
 * which stay false unless a handler sets them.
 */
using System;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
   {
   public class CxBeforeObjectSelectedEventArgs : EventArgs
      {

      #region Constructors/Destructors

      /// <summary>
      /// The single-argument form leaves IsMultipleSelection false.
      /// </summary>
      public CxBeforeObjectSelectedEventArgs( IxSelectable selectedObject )
         {
         m_SelectedObject = selectedObject;
         }

      public CxBeforeObjectSelectedEventArgs( IxSelectable selectedObject, 
                                              bool         isMultipleSelection )
         {
         m_SelectedObject = selectedObject;
         m_IsMultipleSelection = isMultipleSelection;
         }

      #endregion
      #region Properties

      public IxSelectable       SelectedObject
         {
         get 
            {
            return m_SelectedObject;
            }
         // SelectedObject is writable, unlike IsMultipleSelection, so a handler may put another
         // object in its place.
         set 
            {
            m_SelectedObject = value;
            }
         }

      public bool IsMultipleSelection
         {
         get 
            {
            return m_IsMultipleSelection;
            }
         }

      /// <summary>
      /// This class never reads Cancel or Continue itself, so their meaning rests with whoever
      /// raises the event and reads them back.
      /// </summary>
      public bool Cancel
         {
         get 
            {
            return m_Cancel;
            }
         set
            {
            m_Cancel = value;
            }
         }

      public bool Continue
         {
         get 
            {
            return m_Continue;
            }
         set
            {
            m_Continue = value;
            }
         }

      #endregion
      #region Private Data
      
      private IxSelectable m_SelectedObject;

      private bool m_Cancel;
      private bool m_IsMultipleSelection;
      private bool m_Continue;
      #endregion
      }
   }
