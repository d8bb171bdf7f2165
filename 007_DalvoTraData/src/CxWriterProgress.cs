/*
 * Row counters; inserters set CommitedRows after each commit.
 */
namespace DalvoTra.Data
{
    public class CxWriterProgress
    {
        public int FetchedRows;
        public int CommitedRows;
        public int BufferedRows;
    }
}
