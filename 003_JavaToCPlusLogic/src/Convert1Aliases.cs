// Readable names that the helper-class, exception and type-usage files use for existing enums.
global using HelperClassEnum = LorriVik.HelperClass;
global using HelperKind = LorriVik.HelperClass;
global using WStringType = LorriVik.CppStringType;
global using StringTypeOption = LorriVik.CppStringType;
global using ErrorType = LorriVik.ConversionIssue;
global using LineType = LorriVik.StatementCategory;
global using ClassKind = LorriVik.TypeKind;
