/*
 * Declares a class with no members, so its instances carry no data.
 */
using Zeta.EnterpriseLibrary;
using Zeta.EnterpriseLibrary.Data;


namespace NorvoFen.RuntimeBase.Code.ThreadPooling
{
	public class ThreadQueueWorkItemCallbackParameters
	{
	}
}
