using DalleRex.CommonData;

namespace Valmebex.SLI
{
	/// <summary>
	/// Summary description for ChannelConfig.
	/// </summary>
	public class SLIChannelConfig : ChannelConfig
	{
        public SLIChannelConfig(SLILoggerConfig objSLILoggerConfig) : base(objSLILoggerConfig)
        {
        }
	}
}
