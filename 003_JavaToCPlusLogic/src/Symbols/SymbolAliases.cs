// Symbol records, the symbol-table singleton and the scope trackers are reached under several
// names; these directives join the readable names to the one class that holds each of them.
global using JavaToCPlusLogic;
global using JavaToCS.Code.TypesAndMembers;
global using JavaToCS.Code.Statements;
global using Copyright.LorriVik.JavaToCPlusLogic;
global using TypeKind = LorriVik.TypeKind;
global using PrimitiveType = LorriVik.PrimitiveType;
global using CodeOrigin = LorriVik.CodeOrigin;
global using NameConflictKind = LorriVik.NameConflictKind;
global using ReplacementKind = LorriVik.NameConflictKind;
global using ContainerKind = LorriVik.TypeKind;
global using VariableScope = JavaToCSharpConverter.VariableScope;
global using ReferenceScope = JavaToCSharpConverter.VariableScope;
global using TypeScopeStack = Copyright.LorriVik.JavaToCPlusLogic.ScopeTracker;
global using StatementsContainer = Copyright.LorriVik.JavaToCPlusLogic.TypeContainerInfo;
