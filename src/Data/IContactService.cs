/*
 * Defines contact data access: listing, adding, changing, fetching and deleting contacts, setting
 * their selected flag, listing the flagged ones, and counting the contacts that use a given
 * occasion, message, signature or sender.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Photino.Data
{
	public interface IContactService
	{
		Task<IEnumerable<Contact>> ContactList();
		Task<bool> ContactInsert(Contact contact);
		Task<bool> ContactUpdate(Contact contact);
		Task<Contact> ContactGetOneByContactID(int ContactID);
		Task<bool> ContactDeleteByContactID(int ContactID);
		Task<bool> ContactIsSelectedUpdate(int ContactID, bool isSelected);
		Task<IEnumerable<Contact>> ContactListIsSelected();
		Task<int> CountContactsByOccasionID(int OccasionID);
		Task<int> CountContactsByMessageID(int MessageID);
		Task<int> CountContactsBySignatureID(int SignatureID);
		Task<int> CountContactsBySenderID(int SenderID);
		Task<bool> ContactDeleteAll();
	}
}
