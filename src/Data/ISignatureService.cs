/*
 * Defines the Signature table's data access: list, add, change, delete by ID, count rows with a
 * signature text, and delete all.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Photino.Data
{
	public interface ISignatureService
	{
		Task<IEnumerable<Signature>> SignatureList();
		Task<bool> SignatureInsert(Signature signature);
		Task<bool> SignatureUpdate(Signature signature);
		Task<bool> SignatureDeleteBySignatureID(int SignatureID);
		Task<int> CountSignaturesByFromSignature(string FromSignature);
		Task<bool> SignatureDeleteAll();
	}
}
