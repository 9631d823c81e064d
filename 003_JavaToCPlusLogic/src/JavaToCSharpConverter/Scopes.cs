/*
 * Declares three internal enums: variable scopes, how two scopes relate, and bracket kinds
 * including None.
 */
using System;

using static System.Math;

using LorriVik;

namespace JavaToCSharpConverter
{
	internal enum VariableScope
	{
		Local,
		ClassLevel,
		Global
	}

	internal enum ScopeRelationship
	{
		SameScope,
		SecondIsOutsideOfFirst,
		SecondIsNestedWithinFirst
	}

	internal enum BracketType { Round, Square, Curly, Angle, None }
}
