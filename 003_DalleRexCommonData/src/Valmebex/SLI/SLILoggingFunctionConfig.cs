using DalleRex.CommonData;

namespace Valmebex.SLI
{
	/// <summary>
	/// Summary description for LoggingFunctionConfig.
	/// </summary>
	public class SLILoggingFunctionConfig : LoggingFunctionConfig
	{
        public SLILoggingFunctionConfig(SLIChannelConfig objSLIChannelConfig) : base(objSLIChannelConfig)
        {
        }
	}
}
