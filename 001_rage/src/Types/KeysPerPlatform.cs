/*
 * Pairs the name-table and string-table encryption keys in one object.
 */
namespace rage.Types
{
	public class KeysPerPlatform
	{
		public EncryptionKey NameTableKey;
		public EncryptionKey StringTableKey;
	}
}
