using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CRW
{
    /// <summary>The dispatcher of one configuration read or write transaction.</summary>
    public class TransactionDispatcher : ITransactionDispatcher
    {
    }
}

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM
{
    /// <summary>The dispatcher of the IED user management tool.</summary>
    public class IEDUMDispatcher : IIEDUMDispatcher
    {
    }

    /// <summary>The type data broker of the IED user management tool.</summary>
    public class IEDUMTypeDataBroker : IIEDUMTypeDataBroker
    {
    }
}
