// Other names under which converter files (mostly convert3's) use existing types.
// Readable names of existing enums.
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
// Names ConversionContext.cs uses for existing types.
global using StatementCategory = LorriVik.StatementCategory;
global using LineStartKind = LorriVik.LineStartKind;
global using TypeParseState = LorriVik.TypeParseState;
global using JavaConversion = JavaToCPlusTranslator.JavaConversion;
global using ConversionSymbolTable = JavaToCPlusLogic.ConversionSymbolTable;
// CodeMap and JavaConversion call CustomReplacementHelper's type-replacement lookups TypeMappings.
global using TypeMappings = JavaToCPlusLogic.CustomReplacementHelper;
// Copyright_LorriVik/Type.cs names the custom member rules of a replaced type ConvertString(s).
global using ConvertString = JavaToCPlusLogic.MemberReplacement;
global using ConvertStrings = JavaToCPlusLogic.MemberReplacementRegistry;
global using ConvertStringLogic = JavaToCPlusLogic.MemberReplacementRegistry;
// MPass.cs, the JavaToCS records, HardCodedSolutions, CustomReplacementHelper and OtherReplacements
// call the per-file conversion pass as ConversionContext or ParameterPatterns.
global using ConversionContext = JavaToCPlusLogic.ConversionContext;
global using ParameterPatterns = JavaToCPlusLogic.ConversionContext;
