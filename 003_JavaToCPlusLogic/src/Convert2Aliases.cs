// Names under which other files reach ExpressionHelper's and EnumConverter's types.
global using OperatorPrecedence = LorriVik.OperatorPrecedence;
global using TypeNameUtility = ExpressionHelper;
