using System;

namespace DalvoTra.DataGenerator.Engine
{
    public class CxSessionUtils 
	{
		public const string LOCATE_STEP_NAME = "Locate";
		public const string BROWSE_STEP_NAME = "Browse";
		public const string VALIDATION_STEP_NAME = "Validation";
		public const string CREATE_SAMPLE_STEP_NAME = "Creating sample...";
		public const string MATCHING_STEP_NAME = "Matching ...";
		public const string PRIMARY_STEP_NAME = "Setting primary records ... ";
		public const string EXPORT_STEP_NAME = "Export";
		public const string LOAD_MRS_SOURCE_STEP_NAME = "Loading MRS source...";
		public const string LOAD_CRS_SOURCE_STEP_NAME = "Loading CRS source...";
		public const string PROCESS_MRS_STEP_NAME = "Processing MRS source...";
		public const string PROCESS_CRS_STEP_NAME = "Processing CRS source...";
		public const string GROUPING_STEP_NAME = "Grouping ...";
		public const string MRS_INDEXING_STEP_NAME = "Creating mrs indexes...";
		public const string CRS_INDEXING_STEP_NAME = "Creating crs indexes...";
		public const string DROP_ORS_STEP_NAME = "Drop ORS";

		public const string SAVE_USER_MATCHES_STEP_NAME = "Saving user matches";
		public const string SAVE_MRS_STEP_NAME = "Save MRS user setting";
		public const string SAVE_CRS_STEP_NAME = "Save CRS user setting";
		public const string CLEAN_PRV_MATCHED_STEP_NAME = "Clean previous matches";
		public const string RESTORE_USER_MATCHES_STEP_NAME = "Restoring user matches";
		public const string DROP_INX_STEP_NAME = "Drop indexes";
		public const string RESTORE_MRS_STEP_NAME = "Restore MRS user grouping";
		public const string RESTORE_CRS_STEP_NAME = "Restore CRS user grouping";
		public const string RESTORE_MRS_PRIMARY_STEP_NAME = "Restore MRS user primary";
		public const string RESTORE_CRS_PRIMARY_STEP_NAME = "Restore CRS user primary";

        /// <summary>
        /// Get <see cref="NxStatus"/> instance using string.
        /// </summary>
        /// <param name="str">String with <see cref="NxStatus"/> instance. May be on of the next strings
        /// "ACTIVE", "DONE", "FAILED", "KILLED", "STOPPED", "PAUSED"</param>
        /// <returns><see cref="NxStatus"/> instance. If string value is not correct, return <see cref="NxStatus.Paused"/> instance.</returns>
        public static NxStatus StrToExStatus(string str)
		{
			// Comparison is exact and case sensitive; any other text, including null, maps to
			// Paused.
			if (str == "ACTIVE")
			{
				return NxStatus.Active;
			}
			if (str == "DONE")
			{
				return NxStatus.Done;
			}
			if (str == "FAILED")
			{
				return NxStatus.Failed;
			}
			if (str == "KILLED")
			{
				return NxStatus.Killed;
			}
			if (str == "STOPPED")
			{
				return NxStatus.Stopped;
			}
			// PAUSED has no own check; it is reached as the fallback.
			return NxStatus.Paused;
		}

        /// <summary>
        /// Get string from <see cref="NxStatus"/> instance.
        /// </summary>
        /// <param name="status">The <see cref="NxStatus"/> instance.</param>
        /// <returns>String value of <see cref="NxStatus"/> instance.</returns>
		public static string ExStatusToStr(NxStatus status)
		{
			// Inverse of StrToExStatus for the five named states; Paused and any other value
			// become "PAUSED", so the pair round-trips.
			if (NxStatus.Active == status)
			{
				return "ACTIVE";
			}
			if (NxStatus.Done == status)
			{
				return "DONE";
			}
			if (NxStatus.Failed == status)
			{
				return "FAILED";
			}
			if (NxStatus.Killed == status)
			{
				return "KILLED";
			}
			if (NxStatus.Stopped == status)
			{
				return "STOPPED";
			}
			return "PAUSED";
		}

        /// <summary>
        /// Ckeck is option setted.
        /// </summary>
        /// <param name="flags"><see cref="NxSessionOption"/> value in that option may be setted.</param>
        /// <param name="option"><see cref="NxSessionOption"/> option value.</param>
        /// <returns>true - the currnent option is setted.</returns>
		internal static bool IsOption(NxSessionOption flags, NxSessionOption option)
		{
			// True when any bit of option is set in flags; with a multi-bit option one matching
			// bit is enough, and a zero option always gives false.
			return (flags & option) != 0;
		}
	}
}
