/*
 * Reads stage specifications from a binary file, deserializes them into a StageSpec list with the
 * ProtoBufClientData_Compiler serializer, and indexes them by each spec's Number.
 */
using System.Collections.Generic;

using ProtoBufClientData;
using ElneFen.Logic;

namespace ElneFen.Logic
{
    public class StageSpecDataStorage : ILogicDataStorage
    {
        const string m_kStageByteFileName = "StageData.bytes";

        private Dictionary<int, StageSpec> m_stageSpecDataDict;

        public StageSpecDataStorage(string path)
        {
            // The file name is appended directly, so path needs a trailing separator.
            Load(path + m_kStageByteFileName); 
        }

        //properties
        public Dictionary<int, StageSpec> StageSpecDataDict{ get { return m_stageSpecDataDict; } }

        public void Load(string path)
        {
            // Each Load call starts a new dictionary, replacing what an earlier call built.
            m_stageSpecDataDict = new Dictionary<int, StageSpec>();
            
            var bytes = System.IO.File.ReadAllBytes(path);
            using (System.IO.MemoryStream fileMemoryStream = new System.IO.MemoryStream(bytes))
            {
                var pbcompile = new ProtoBufClientData_Compiler();
                var stageSpecList = (List<StageSpec>)pbcompile.Deserialize(fileMemoryStream, null, typeof(List<StageSpec>));

                // Two specs sharing a Number make Add throw.
                stageSpecList.ForEach(x => m_stageSpecDataDict.Add(x.Number, x));
            }
        }
    }
}
