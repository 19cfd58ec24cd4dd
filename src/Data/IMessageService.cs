/*
 * Defines the Message table's data access: list, add, change, delete by ID, count rows with a
 * description, and delete all.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Photino.Data
{
	public interface IMessageService
	{
		Task<IEnumerable<Message>> MessageList();
		Task<bool> MessageInsert(Message message);
		Task<bool> MessageUpdate(Message message);
		Task<bool> MessageDeleteByMessageID(int MessageID);
		Task<int> CountMessagesByMessageDescription(string MessageDescription);
		Task<bool> MessageDeleteAll();
	}
}
