/*
 * Record set callbacks: one reports writer progress, the other passes mne and any number of string
 * parameters.
 */
using DalvoTra.Utils;
using DalvoTra.Data;


namespace DalvoTra.DataGenerator.Entity
{
	public delegate void RecordSetOperationStateHandler(CxAbstractRecordSet sender, CxWriterProgress progress);
	public delegate void RecordSetOperationMessageHandler(CxAbstractRecordSet sender, string mne, params string[] parameters);
}
