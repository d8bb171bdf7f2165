/*
 * Settings for a delimited, not fixed-length, text file; the column separator defaults to tab and
 * the quote character to a double quote.
 */
namespace DalvoTra.Data.File
{
    public class CxCSVFileInfo : CxAbstractFileInfo
    {
        private string m_ColumnSeparator;
        private string m_QuoteCharacter;

        public override bool IsFixedLength
        {
            get { return false; }
        }

        public string ColumnSeparator
        {
            get { return m_ColumnSeparator; }
            set { m_ColumnSeparator = value; }
        }

        public string QuoteCharacter
        {
            get { return m_QuoteCharacter; }
            set { m_QuoteCharacter = value; }
        }

        public CxCSVFileInfo(string fileName)
            : base(fileName)
        {
            ColumnSeparator = "\t";
            QuoteCharacter = "\"";
        }

        /// <summary>
        /// After the base checks, a null ColumnSeparator throws WRITER_011 and a null inherited
        /// RowSeparator throws WRITER_012; a null QuoteCharacter passes.
        /// </summary>
        public override void Validate(IxMessager messager)
        {
            base.Validate(messager);

            if (ColumnSeparator == null)
            {
                throw messager.BuildErrorMessage("WRITER_011");
            }
            if (RowSeparator == null)
            {
                throw messager.BuildErrorMessage("WRITER_012");
            }
        }
    }
}
