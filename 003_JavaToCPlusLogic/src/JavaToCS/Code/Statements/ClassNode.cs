using System.Collections.Generic;

namespace JavaToCS.Code.Statements
{
	/// <summary>
	/// The statements a class body's conversion inserted into the output builders, one frame per
	/// converted body, innermost on top.
	/// </summary>
	internal static class ClassNode
	{
		private static readonly Stack<List<string>> InsertedStatements = new Stack<List<string>>();

		/// <summary>
		/// Drops the frame of the body just appended; its statements are in the builder now.
		/// </summary>
		public static void PopStatementsInsertedIntoBuilders()
		{
			if (InsertedStatements.Count > 0)
			{
				InsertedStatements.Pop();
			}
		}
	}
}
