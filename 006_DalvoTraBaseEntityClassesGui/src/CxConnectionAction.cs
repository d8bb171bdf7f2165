/*
 * Handles repository actions on database connection objects. Creating a child first asks for its
 * connection string and then shows the object dialog, editing asks for the string again, and
 * validation tests the stored string through a provider description. The static EditConnection
 * serves both the create and edit paths and writes the string back only when the prompt reports
 * success. Validation stores the test result in the object's IsValid flag.
 */
using System;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.BaseEntityClasses.Gui
{
	/// <summary>
	/// Summary description for CxConnectionAction.
	/// </summary>
    public class CxConnectionAction : WinGuiConsole.CxDefaultAction
    {
		public CxConnectionAction()
		{
		}

        public override CxRepositoryObject DoNewChild(CxRepositoryAction action)
        {
            CxRepositoryObject newObj = this.NewChild(action.GetObjectOrThrow(), action);
            if (newObj != null)
            {
                // The `as` cast gives null for an object that is not a connection, so
                // EditConnection returns false and the object dialog below is skipped.
                bool DialogOk = EditConnection(newObj as CxDbConnection);
                // The && short-circuits, so the object dialog opens only after a successful
                // prompt, and the object is selected only when both succeed; newObj is returned
                // even if either dialog is cancelled.
                DialogOk = DialogOk && this.ShowObjectDialog(newObj, action);
                if (DialogOk)
                    this.SelectNewObject(newObj);
            }
            return newObj;
        }

        public override void DoEdit(CxRepositoryAction action)
        {
            // The prompt's result is ignored here; a cancelled prompt leaves the stored string
            // unchanged.
            EditConnection(action.Object as CxDbConnection);
        }

        public override void DoValidate(CxRepositoryAction action)
        {
            if (action.Object is CxDbConnection)
            {
                // Objects of any other type keep their IsValid value.
                action.Object.IsValid = TestConnection((CxDbConnection)action.Object, action);
            }
        }

        protected bool TestConnection(CxDbConnection connection, CxRepositoryAction action)
        {
            // IsValidConnection fills errorString, which becomes the text of the failure message
            // box.
            string errorString = "";
            // Through the provider plug-ins (Mono has no OLE DB).
            bool connectionOk = DalvoTra.Data.CxConnectionImplDesc.CreateByConnectionString(
                (string)connection["ConnectionString"]).IsValidConnection(out errorString);
            if (connectionOk)
                ShowValidationResult(action, true);
            else
                MessageBox.Show(errorString,
                    ExResourceMsg.CreateMessage("BASE_GUI_006").Message,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            return connectionOk;
        }

        public static bool EditConnection(CxDbConnection connection)
        {
            if (connection != null)
            {
                // The prompt works on this local copy passed by ref, so the object changes only
                // when the prompt returns true.
                string oldData = connection["ConnectionString"] as string;
                if (WinUtils.CxWinUtils.PromptADOConnectionEx(ref oldData))
                {
                    connection["ConnectionString"] = oldData;
                    return true;
                }
            }
            return false;
        }
    }
}
