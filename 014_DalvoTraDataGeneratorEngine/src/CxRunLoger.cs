/*
 * Writes a short run log with one line for each finished generator step, instead of one line for
 * every event. While a step whose name contains "Generate" is not yet Done, its name and parent id
 * are stored under its step id. ENGINE_038 messages on such steps keep only the latest detail text
 * for each step. When the step reports Done, its stored parents are walked to add Batch and
 * Project names in front of its line. The line is written with the last detail text and the start
 * and finish times, and then the stored entries for that step are dropped.
 */
using System;
using System.IO;
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxRunLoger: CxFileLoger
	{
		private Hashtable m_DetailText;
		private Hashtable m_StepParameters;


		private string m_DirectoryName = "";

		public CxRunLoger(string fileName, string directoryName):base(fileName)
		{
			m_DirectoryName = directoryName;
			m_DetailText = new Hashtable();
            m_StepParameters = new Hashtable();

		}

		/// <summary>
		/// Expects "Generate" followed by one more character, and then " ..."; if either part is
		/// missing, IndexOf gives -1 and Remove throws. Example: "Generate Orders ..." loses 9
		/// characters at index 0, leaving "Orders ...", and then " ..." is removed, leaving
		/// "Orders".
		/// </summary>
		private string ExtractRunnableName(string generateStepName)
		{
			const string INTERVAL = " ...";
            
			string runnableName = generateStepName.Remove(
                generateStepName.IndexOf("Generate"), 
                "Generate".Length + 1);
            
			runnableName = runnableName.Remove(
                runnableName.IndexOf(INTERVAL), INTERVAL.Length);

			return runnableName;
		}

		public override void StepEvent(CxContextData context, ExStepMessage mes)
		{			

            // For generator objects only.
            if (context.Step.StepName.IndexOf("Generate") == -1)
                return;
            
            // If step is done - perform required actions.
            if (context.Step.Status == NxStatus.Done)
            {
                // A Done step that never got an ENGINE_038 detail writes no line.
                if (m_DetailText.ContainsKey(context.Step.StepId))
                {
                    // for generator class object name
                    string runLogText =
                        String.Format("Generator: {0};",
                        ExtractRunnableName(context.Step.StepName)
                        );

                    // Iterates over parents chain,
                    // appends the parents full info to runLogText.
                    int fakeCounter = 0;
                    // The walk follows parent ids only through steps stored earlier in
                    // m_StepParameters. It stops when a parent was not stored or its parent id is
                    // empty.
                    string parentGuid = context.Step.ParentStepId;
                    string previousGuid = Convert.ToString(context.Step.StepId);
                    do
                    {
                        if (m_StepParameters.ContainsKey(parentGuid))
                        {
                            previousGuid = parentGuid;
                            StepParameters stepParameters =
                                (StepParameters)m_StepParameters[previousGuid];
                            
                            parentGuid = stepParameters.ParentStepId;
                            string tempText;
                            // The nearest stored parent is labelled Batch, and any further ones
                            // Project. Each label goes in front with a tab, so G under B under P
                            // gives "Project: P;\tBatch: B;\tGenerator: G;".
                            if (fakeCounter == 0)
                                tempText = String.Format("Batch: {0};",
                                    ExtractRunnableName(stepParameters.Name));
                            else
                                tempText = String.Format("Project: {0};",
                                    ExtractRunnableName(stepParameters.Name));
                            

                            runLogText = tempText + "\t" + runLogText;
                            ++fakeCounter;
                        }
                        else
                            parentGuid = null;
                    }
                    while (!CxUtils.IsEmpty(parentGuid));

                    // The detail text appended here is the last ENGINE_038 message for this step,
                    // which is the latest generated and committed row counts sent by
                    // StepProgressMessage.
                    runLogText +=
                        "\t" + m_DetailText[context.Step.StepId] + 
                        String.Format("\tStart time: {0};\tFinish time: {1}",
                        context.Step.StartTime, context.Step.StopTime);

                    WriteRecord(runLogText);

                    // The detail is removed after writing, so a later Done event for the same step
                    // does not write a second line.
                    m_DetailText.Remove(context.Step.StepId);
                }                
                m_StepParameters.Remove(context.Step.StepId);
            }
            else
            {
                // need for correct access to objects names.
                if (!m_StepParameters.ContainsKey(
                    Convert.ToString(context.Step.StepId)))
                {
                    // Only the first non-Done event of a step is stored; later events leave the
                    // stored name and parent id unchanged.
                    StepParameters tmpParam =
                        new StepParameters(context.Step.StepName,
                        context.Step.ParentStepId);

                    m_StepParameters.Add(
                        Convert.ToString(context.Step.StepId), tmpParam);
                }
            }
		}

		/// <summary>
		/// An ENGINE_068 message on the "Initiate" step is written to the log at once. ENGINE_038
		/// progress messages on Generate steps are only kept until the step finishes.
		/// </summary>
		public override void MessageEvent(CxContextData context, ExResourceMsg mes)
		{
            // Adds text to Run log file 
            // only when there is validation errors.
            if (context.Step.StepName == "Initiate" 
                && mes.MNE == "ENGINE_068")
            {
                WriteRecord(mes.Message);
            }

			// These step come from generate object methods, and implicit add  generate to name
			if (context.Step.StepName.IndexOf("Generate") != -1)
				if (mes.MNE == "ENGINE_038")
				{
					if (m_DetailText.ContainsKey(context.Step.StepId))
						m_DetailText[context.Step.StepId] = mes.Message;
					else
						m_DetailText.Add(context.Step.StepId, mes.Message);
				}
			return;
		}

		protected override void WriteRecord(string text)
		{
			if (m_Writer == null)
			{
				// Records are appended to the file in m_DirectoryName, so earlier runs stay in the
				// file.
				FileStream fs = new FileStream( m_DirectoryName + @"/" + m_FileName, FileMode.Append, FileAccess.Write, FileShare.Read);
				m_Writer = new StreamWriter(fs);
			}
			m_Writer.Write(text + "\r\n");
			m_Writer.Flush();
			// The writer is closed and cleared after every record, so the file is not held open
			// between records and the next call opens it again.
			m_Writer.Close();
			m_Writer=null;
		}
    }
}
