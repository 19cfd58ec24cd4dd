/*
 * Defines email log access: listing distinct sender addresses, one sender's entries, adding an
 * entry and deleting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Photino.Data
{
	public interface IEmailLogService
	{
		Task<IEnumerable<EmailLog>> EmailLogListByDistinctFromEmailAddress();
		Task<IEnumerable<EmailLog>> EmailLogListByFromEmailAddress(string fromEmailAddress);
		Task<bool> EmailLogInsert(EmailLog emaillog);
		Task<bool> EmailLogDelete();
	}
}
