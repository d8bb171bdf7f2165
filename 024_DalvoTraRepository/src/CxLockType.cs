/*
 * Lock kinds as separate bit values 1, 2 and 4, so they combine with bitwise OR.
 */
namespace DalvoTra.Repository {
	public class CxLockType {
		public const int READ = 0x1;
		public const int WRITE = 0x2;
		public const int EXCLUSIVE = 0x4;
	}
}
