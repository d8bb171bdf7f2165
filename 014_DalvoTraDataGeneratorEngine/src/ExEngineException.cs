using System;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// Engine exception
	/// </summary>
	public class ExEngineException: ExException
	{
		/// <summary>
		/// Stays empty unless a constructor taking sourceCode is used.
		/// </summary>
		protected string m_SourceCode = "";
      
		public ExEngineException(): base()
		{ 
		}

		public ExEngineException(string message): base(message)
		{
		}

		public ExEngineException(string message, Exception innerException): base(message, innerException)
		{
		}

		public ExEngineException(string message, string sourceCode): base(message)
		{
			m_SourceCode = sourceCode;
		}

		public ExEngineException(string message, Exception innerException, string sourceCode): base(message, innerException)
		{
			m_SourceCode = sourceCode;
		}

		public string SourceCode
		{
			get {return m_SourceCode;}
		}
	}

	/// <summary>
	/// Engine generation exception
	/// </summary>
	public class ExGenerationException: ExEngineException
	{
		public ExGenerationException(): base()
		{ 
		}

		public ExGenerationException(string message): base(message)
		{
		}

		public ExGenerationException(string message, Exception innerException): base(message, innerException)
		{
		}

		public ExGenerationException(string message, string sourceCode): base(message)
		{
		}

		public ExGenerationException(string message, Exception innerException, string sourceCode): base(message, innerException)
		{
		}
	}

    /// <summary>
    /// Engine Compilation exception
    /// </summary>
    public class ExCompilationError : Exception
    {
        // Object GUID which causes this exception.
        private string m_ObjectId;

        // Object name.
        private string m_ObjectName;

        // Object body text.
        private string m_ObjectBody;

        // Error message text.
        private string m_ErrorMessage;

        // Object type.
        private NxObjectType m_ObjectType;

        // Object section in which error is occured.
        private NxSectionType m_ObjectSection;

        #region Properties

        /// <summary>
        /// Object GUID which causes this exception.
        /// </summary>
        public string ObjectId
        {
            get
            {
                return m_ObjectId;
            }
            set
            {
                m_ObjectId = value;
            }
        }

        /// <summary>
        /// Object name.
        /// </summary>
        public string ObjectName
        {
            get
            {
                return m_ObjectName;
            }
            set
            {
                m_ObjectName = value;
            }
        }

        /// <summary>
        /// Object body text.
        /// </summary>
        public string ObjectBody
        {
            get
            {
                return m_ObjectBody;
            }
            set
            {
                m_ObjectBody = value;
            }
        }

        /// <summary>
        /// Error message text.
        /// </summary>
        public override string Message
        {
            // Returns the constructor's errorText. The base exception receives no message.
            get
            {
                return m_ErrorMessage;
            }
        }

        /// <summary>
        /// Object type.
        /// </summary>
        public NxObjectType ObjectType
        {
            get
            {
                return m_ObjectType;
            }
            set
            {
                m_ObjectType = value;
            }
        }

        /// <summary>
        /// Object section in which error is occured.
        /// </summary>
        public NxSectionType ObjectSection
        {
            get
            {
                return m_ObjectSection;
            }
            set
            {
                m_ObjectSection = value;
            }
        }

        /// <summary>
        /// Error text line in body script.
        /// </summary>
        public int BodyLine
        {
            get
            {
                return m_BodyLine;
            }
            set
            {
                m_BodyLine = value;
            }
        }

        /// <summary>
        /// Error text line colomn in body script.
        /// </summary>
        public int BodyColumn
        {
            get
            {
                return m_BodyColumn;
            }
            set
            {
                m_BodyColumn = value;
            }
        }

        #endregion

        // Error text line in body script.
        private int m_BodyLine = -1;

        // Error text line colomn in body script.
        private int m_BodyColumn = -1;

        /// <summary>
        /// Constructor with error text as parameter.
        /// </summary>
        /// <param name="errorText">Error message text.</param>
        public ExCompilationError(string errorText)
        {
            m_ErrorMessage = errorText;
        }

        /// <summary>
        /// Prints errors messages.
        /// </summary>
        /// <param name="withObjectName">Print object name?</param>
        /// <param name="withObjectBody">Print object body?</param>
        /// <returns>Text of error message, prefixed with the body line and column when known.</returns>
        public string MakeErrorText(bool withObjectName, bool withObjectBody)
        {
            String errText = "";
            if (m_BodyLine != -1 && m_BodyColumn != -1)
            {
                errText = "(" + m_BodyLine.ToString() + "," + m_BodyColumn.ToString() + ") ";
            }

            errText += m_ErrorMessage;

            return errText;
        }

        /// <summary>
        /// Prints error message without object name and body.
        /// </summary>
        /// <returns>Text of short error message.</returns>
        public string MakeErrorText()
        {
            return MakeErrorText(false, false);
        }
    }	
}
