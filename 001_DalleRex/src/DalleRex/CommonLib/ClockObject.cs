/*
 * Enumerations for a clock's display format, counting direction, colon shape and tick style, each
 * numbered from zero.
 */
using System.Timers;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	public enum ClockFormat
	{
		TwentyFourm_HourFormat=0,Twelvem_HourFormat=1
	}

	public enum ClockType
	{
		StopWatch=0,CountDown=1
	}

	public enum ColonType
	{
		Circular=0,Rectangular=1
	}

	public enum TickStyle
	{
		Smooth=0,Normal=1	
	}

}
