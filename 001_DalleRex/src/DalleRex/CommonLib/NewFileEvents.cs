/*
 * Delegate types for events that pass a sender and a file name string.
 */
namespace DalleRex.CommonLib
{
	public delegate void NewFileEvent(object sender, string strName);

	public delegate void NewFileEventPoll(object objSender, string strName);

}
