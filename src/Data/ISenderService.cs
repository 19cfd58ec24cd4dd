/*
 * Defines the Sender table's data access: list, add, change, delete by ID, count senders with an
 * email address for duplicate checks, fetch one by address, and delete all.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Photino.Data
{
	public interface ISenderService
	{
		Task<IEnumerable<Sender>> SenderList();
		Task<bool> SenderInsert(Sender sender);
		Task<bool> SenderUpdate(Sender sender);
		Task<bool> SenderDeleteBySenderID(int SenderID);
		Task<int> CountSendersBySmtpEmailAddress(string SmtpEmailAddress);
		Task<Sender> SenderGetOneByFromEmailAddress(string fromEmailAddress);
		Task<bool> SenderDeleteAll();
	}
}
