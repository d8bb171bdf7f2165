/*
 * Holds fixed web and mail addresses as string constants for help, support, purchase and tutorial
 * links, including one tutorial page per step of two wizards. Nothing is computed, and callers
 * read the constants through the class name.
 */
namespace DalvoTra.DataGenerator.Utils
{
	public sealed class CxDGUrls
	{
		public const string URL_DALVOTRA                = "http://www.vendor.example";
		public const string URL_MAILTO_DALVOTRA         = "mailto:support@vendor.example";
		public const string URL_SUPPORT               = "http://www.product.example/support.html";
		public const string URL_TUTORIAL              = "http://www.product.example/tutorial.html";
		public const string URL_REVIEW_PERFORMANCE    = "http://www.product.example/connectivity_performance.html";
		public const string URL_PURCHASE              = "http://www.product.example/order.html";
		public const string URL_WIZ_GEN_STEP_1        = "http://www.vendor.example/products/datagenerator24/tutorial/project/create_project.html";
		public const string URL_WIZ_GEN_STEP_2        = "http://www.vendor.example/products/datagenerator24/tutorial/connection/create_connection.html";
		public const string URL_WIZ_GEN_STEP_3        = "http://www.vendor.example/products/datagenerator24/tutorial/generator/create_generator.html";
		public const string URL_WIZ_GEN_STEP_4        = "http://www.vendor.example/products/datagenerator24/tutorial/auto/autogenerator.html";
		public const string URL_WIZ_SCR_STEP_1        = "http://www.vendor.example/products/datagenerator24/tutorial/scr_proj/scrmbl_gproject.html";
		/// <summary>
		/// Several scramble-wizard steps point at the same pages as generation-wizard steps: steps
		/// 2 and 3 match generation steps 2 and 3, step 5 matches generation step 4, and step 4
		/// repeats scramble step 1.
		/// </summary>
		public const string URL_WIZ_SCR_STEP_2        = "http://www.vendor.example/products/datagenerator24/tutorial/connection/create_connection.html";
		public const string URL_WIZ_SCR_STEP_3        = "http://www.vendor.example/products/datagenerator24/tutorial/generator/create_generator.html";
		public const string URL_WIZ_SCR_STEP_4        = "http://www.vendor.example/products/datagenerator24/tutorial/scr_proj/scrmbl_gproject.html";
        public const string URL_WIZ_SCR_STEP_5        = "http://www.vendor.example/products/datagenerator24/tutorial/auto/autogenerator.html";

        /// <summary>
        /// The constructor does nothing, and since every member is a constant, an instance carries
        /// no state.
        /// </summary>
        public CxDGUrls()
		{
		} // constructor
	} // CxDGUrls class
} // namepsace
