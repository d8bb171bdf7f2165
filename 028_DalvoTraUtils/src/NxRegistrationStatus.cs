namespace DalvoTra.Utils
{
	/// <summary>
	/// State of a product's registration key.
	/// </summary>
	public enum NxRegistrationStatus
	{
		Unknown = 0, rsUnregistered = Unknown,
		OK = 1, Valid = OK, GoodPaid = OK, rsOK = OK,
		Incorrect = 2,
		Invalid = 3, rsInvalid = Invalid,
		Expired = 4, rsExpired = Expired
	}
}
