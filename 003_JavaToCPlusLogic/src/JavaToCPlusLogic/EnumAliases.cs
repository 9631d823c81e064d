// Readable names that some converter files use for existing enums.
global using ExceptionMessageStrings = LorriVik.ConversionIssue;
global using CommentTag = LorriVik.ConversionIssue;
global using OutputSection = LorriVik.ConversionIssue;
global using BasicType = LorriVik.PrimitiveType;
global using TypeCategory = LorriVik.PrimitiveType;
global using BuiltInType = LorriVik.PrimitiveType;
global using ExpressionBoundary = LorriVik.OperatorPrecedence;
global using ExpressionOptions = LorriVik.OperatorPrecedence;
global using ExpressionStop = LorriVik.OperatorPrecedence;
global using StringType = LorriVik.CppStringType;
global using HelperType = LorriVik.HelperClass;
global using HelperClassType = LorriVik.HelperClass;
global using CollectionType = LorriVik.CollectionTypeKind;
global using LineNavigator = ExpressionHelper;
