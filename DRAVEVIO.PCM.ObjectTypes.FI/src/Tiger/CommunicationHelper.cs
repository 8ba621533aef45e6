using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// Reads and writes relay values in one session of the host's communication with the relay.
    /// </summary>
    public class CommunicationHelper
    {
        private IPCMCommunicationSession session;

        public void BeginSession(IPCMNavigatorStructureObject iedNso)
        {
            session = ((IPCMCommunicationServer)iedNso.Kernel.GetServiceTool("Communication")).OpenSession(iedNso);
        }

        /// <summary>The values of the names, in their order.</summary>
        public PCMParameterDescription[] ReadParameter(IPCMNavigatorStructureObject iedNso, List<string> names, int timeoutSeconds)
        {
            return session.Read(names, timeoutSeconds);
        }

        public bool WriteParameter(IPCMNavigatorStructureObject iedNso, List<PCMParameterDescription> values, int timeoutSeconds)
        {
            session.Write(values, timeoutSeconds);
            return true;
        }

        public void EndSession()
        {
            session.Close();
            session = null;
        }
    }
}
