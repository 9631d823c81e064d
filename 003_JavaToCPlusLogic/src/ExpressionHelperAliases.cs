// Names under which other files reach ExpressionHelper and the operator precedence enum.
global using OperatorPrecedence = LorriVik.OperatorPrecedence;
global using TypeNameUtility = ExpressionHelper;
