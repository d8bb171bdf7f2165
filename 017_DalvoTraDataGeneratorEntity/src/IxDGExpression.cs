namespace DalvoTra.DataGenerator.Entity
{
	public interface IxDGExpression
	{
		/// <summary>
		/// The expression name.
		/// </summary>
		string Name {get; set;}

		/// <summary>
		/// The expression comment.
		/// </summary>
		string Comment {get; set;}

		/// <summary>
		/// Expression description.
		/// </summary>
		string ExpressionDescription {get;}

		/// <summary>
		/// Returns the text that identifies this expression's signature.
		/// </summary>
		string GetSignature();
	}
}
