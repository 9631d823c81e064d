// Names under which other files reach ExpressionHelper's and EnumConverter's types.
global using OperatorPrecedence = LorriVik.OperatorPrecedence;
global using _g2167 = EnumConverter;
global using TypeNameUtility = ExpressionHelper;
