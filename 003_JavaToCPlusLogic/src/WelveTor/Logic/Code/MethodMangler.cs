/*
 * Holds one rule for rewriting a Java member (method, constructor or field) into a new target
 * form, and applies that rule to source text passed by ref. The rule's properties are fixed at
 * construction. The rewrite methods find references through ConversionSupport, CodeSnippetInfo and
 * MemberReferenceFinder, splice in the replacement with StringFunctions.ReplaceSubstring, and
 * report the new spans through ref indices. Static references go from UnmangleReferences to
 * MangleReference to BuildNewArguments, "new T(...)" calls go through ManglePerfectMethodMatches,
 * and instance accesses go through TryMangleInstanceReference. When RequiresHelper is set, each of
 * those rewrite paths calls HelperClasses.FlagRequired once it is past its first checks.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LorriVik_Globals;

using WelveTor.Logic.Support;

namespace WelveTor.Logic.Code
{
    public sealed class MethodMangler
    {
        /// <summary>
        /// Created only for methods and constructors and passed to the MemberReferenceFinder
        /// invocation lookups in UnmangleReferences; null for other members, which take the
        /// field-search path that does not read it.
        /// </summary>
        private readonly ClassOrStructBraceTracker _classBraceTracker;

        public string MethodName { get; }
        public bool IsInstance { get; }
        public bool IsMethod { get; }
        public bool IsConstructor { get; }
        /// <summary>
        /// The argument count a call must have for this rule to apply; it is compared against
        /// comma-split argument lists throughout.
        /// </summary>
        public int Parameters { get; }
        public string NewName { get; }
        public bool NewIsInstance { get; }
        public bool NewIsMethod { get; }
        public bool NewIsConstructor { get; }
        /// <summary>
        /// The prefix placed before NewName for static targets, or the whole type name after "new"
        /// when the target is a constructor.
        /// </summary>
        public string NewQualifier { get; }
        /// <summary>
        /// The 1-based position of the call argument that becomes the receiver when a static call
        /// turns into an instance call; values below 1 make MangleReference leave such calls
        /// unchanged.
        /// </summary>
        public int InstanceArgumentIndex { get; }
        public bool RequiresHelper { get; }
        /// <summary>
        /// A comma-separated template for the new argument list, read by BuildNewArguments:
        /// "A&lt;n&gt;" picks the n-th original argument, the InstanceArgument token inserts the
        /// receiver, and anything else is copied literally.
        /// </summary>
        public string NewArguments { get; }

        public MethodMangler(string _methodName, bool _isInstance, bool _isMethod, bool _isConstructor, int _parameters, string _newName, bool _newIsInstance, bool _newIsMethod, bool _newIsConstructor, string _newQualifier, int _instanceArgumentIndex, bool _requiresHelper, string _newArguments)
        {
            MethodName = _methodName;
            IsInstance = _isInstance;
            IsMethod = _isMethod;
            IsConstructor = _isConstructor;
            Parameters = _parameters;
            NewName = _newName;
            NewIsInstance = _newIsInstance;
            NewIsMethod = _newIsMethod;
            NewIsConstructor = _newIsConstructor;
            NewQualifier = _newQualifier;
            InstanceArgumentIndex = _instanceArgumentIndex;
            RequiresHelper = _requiresHelper;
            NewArguments = _newArguments;

            if (IsMethod || IsConstructor)
            {
                _classBraceTracker = new ClassOrStructBraceTracker(_methodName, true, IsConstructor, false, Parameters, Parameters, false, !IsInstance, false);
            }
            else
            {
                _classBraceTracker = null;
            }
        }

        /// <summary>
        /// Builds an independent rule from the same values; the constructor runs again, so the copy
        /// gets its own brace tracker rather than sharing this one.
        /// </summary>
        public MethodMangler Copy
        {
            get
            {
                return new MethodMangler(MethodName, IsInstance, IsMethod, IsConstructor, Parameters, NewName, NewIsInstance, NewIsMethod, NewIsConstructor, NewQualifier, InstanceArgumentIndex, RequiresHelper, NewArguments);
            }
        }

        public string MemberTypeName
        {
            get
            {
                // IsInstance is tested first, so an instance-flagged entry is never labelled a
                // constructor, and an instance entry without IsMethod is reported as a field.
                if (IsInstance)
                {
                    if (IsMethod)
                        return "instance method";
                    else
                        return "instance field";
                }
                else if (IsConstructor)
                {
                    return "constructor";
                }
                else
                {
                    if (IsMethod)
                        return "static method";
                    else
                        return "static field";
                }
            }
        }

        /// <summary>
        /// Renames whole-word occurrences of instanceName to NewName when this rule is not a
        /// constructor on either side and matches the caller's name, instance flag and argument
        /// count. instanceName is updated through ref so the caller continues with the new name.
        /// Otherwise it returns false and leaves both values untouched.
        /// </summary>
        public bool PerformManualConversion(ref string csharp, int _parameters, ref string instanceName, bool _isInstance)
        {
            if (!IsConstructor && !NewIsConstructor && IsInstance == _isInstance && Parameters == _parameters && MethodName == instanceName)
            {
                // A static target whose qualifier is anything other than
                // Globals.JavaHelpers.UnmatchedQualifierCode is declined here, because a plain
                // rename would drop that qualifier.
                if (!NewIsInstance && NewQualifier != Globals.JavaHelpers.UnmatchedQualifierCode)
                    return false;

                csharp = ConversionSupport.ReplaceWholeWord(csharp, instanceName, NewName, false, true);
                instanceName = NewName;

                return true;
            }
            return false;
        }

        /// <summary>
        /// For constructor queries, only the argument count is compared and _csharp is ignored.
        /// Other members need the name, instance flag, method flag and count all to be equal.
        /// </summary>
        public bool MethodManualConversionMatches(string _csharp, bool _isConstructor, bool _isInstance, bool _isMethod, int _parameters)
        {
            if (_isConstructor)
            {
                if (IsConstructor && Parameters == _parameters)
                    return true;
            }
            else if (MethodName == _csharp && IsInstance == _isInstance && IsMethod == _isMethod && Parameters == _parameters)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces each "new &lt;_typeName&gt;(...)" whose argument count equals Parameters with
        /// NewQualifier.NewName(...). For example, with Parameters 2, NewQualifier "Q", NewName
        /// "make" and NewArguments "A2, A1", the text "new Foo(a, b)" for type Foo becomes
        /// "Q.make(b, a)". Unlike MangleReference, this path always joins with "." and adds no
        /// postfix.
        /// </summary>
        public void ManglePerfectMethodMatches(ref string _csharp, string _typeName)
        {
            int matchIndex = -1;
            // Each pass searches from one character after the previous match start.
            // AppCore.Canceling is checked every iteration, so cancelling can leave the text
            // partly rewritten.
            while ((matchIndex = ConversionSupport.IndexOfText(_csharp, JavaKeywords.New + " " + _typeName + "(", matchIndex + 1, true)) > -1)
            {
                if (AppCore.Canceling)
                    return;

                // The '(' is searched for from the match start because the pattern ends with it; a
                // call with no matching ')' is skipped.
                int openParenthesisIndex = _csharp.IndexOf('(', matchIndex);
                int closingParenthesisIndex = CodeSnippetInfo.GetMatchingDelimiter(_csharp, openParenthesisIndex);
                if (closingParenthesisIndex > -1)
                {
                    string parameters = CodeSnippetInfo.GetTextBetweenDelimiters(_csharp, openParenthesisIndex, closingParenthesisIndex);
                    // An empty argument list matches only a zero-parameter rule; otherwise the
                    // comma-split count must equal Parameters, so "a, b" counts as 2.
                    if ((parameters.Length == 0 && Parameters == 0) || (parameters.Length > 0 && ConversionSupport.split(parameters, ',', false).Count == Parameters))
                    {
                        string arguments = BuildNewArguments(_csharp, openParenthesisIndex, "");
                        string mangled = NewQualifier + "." + NewName + arguments;

                        // The replaced span runs from "new" through the closing ')' inclusive,
                        // which is why 1 is added.
                        _csharp = StringFunctions.ReplaceSubstring(_csharp, matchIndex, 1 + closingParenthesisIndex - matchIndex, mangled);

                        if (RequiresHelper)
                        {
                            HelperClasses.FlagRequired();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds references to this member by whole word and confirms each one with
        /// MemberReferenceFinder: as a constructor or method invocation (using the brace tracker)
        /// when IsMethod is set, and as a field reference otherwise. Each confirmed span is
        /// rewritten by MangleReference.
        /// </summary>
        internal void UnmangleReferences(ref string _csharp, string _namespace, List<string> isMethodParameter, int tangentLevel, CodeOrigin origin)
        {
            bool trueVal = true;

            if (IsMethod)
            {
                int matchIndex = -1;
                while ((matchIndex = ConversionSupport.IndexOfWord(_csharp, MethodName, matchIndex + 1, trueVal)) > -1)
                {
                    if (AppCore.Canceling)
                        return;

                    if (IsConstructor)
                    {
                        if (MemberReferenceFinder.FindConstructorInvocation(_csharp, MethodName, matchIndex, out string _, out int constructorStart, out int constructorEnd, false, _classBraceTracker, null, false, false))
                        {
                            string reference = _csharp.Substring(constructorStart, constructorEnd - constructorStart);
                            int originalStart = constructorStart;
                            MangleReference(ref _csharp, reference, ref constructorStart, ref constructorEnd);
                            // Shifts the search position by any move of the span start made by
                            // MangleReference; scanning then resumes one character later.
                            matchIndex += constructorStart - originalStart;
                        }
                    }
                    else if (MemberReferenceFinder.FindMethodInvocation(_csharp, MethodName, matchIndex, SearchScope.Global, _namespace, 0, null, out string _, out int methodStart, out int methodEnd, out string _, false, Globals.JavaHelpers.DefaultMatchOptions, _classBraceTracker, false, origin, null, false, false, false, false))
                    {
                        string reference = _csharp.Substring(methodStart, methodEnd - methodStart);
                        int originalStart = methodStart;
                        MangleReference(ref _csharp, reference, ref methodStart, ref methodEnd);
                        matchIndex += methodStart - originalStart;
                    }
                }
                // Members with IsMethod set stop here, so only non-method entries reach the field
                // search below.
                return;
            }

            int fieldMatchIndex = -1;
            while ((fieldMatchIndex = ConversionSupport.IndexOfWord(_csharp, MethodName, fieldMatchIndex + 1, trueVal)) > -1)
            {
                if (AppCore.Canceling)
                    return;

                if (MemberReferenceFinder.FindFieldReference(_csharp, MethodName, fieldMatchIndex, SearchScope.Global, true, _namespace, 0, null, out string _, out int fieldStart, out int fieldEnd, false, Globals.JavaHelpers.DefaultMatchOptions, false, origin, false))
                {
                    string reference = _csharp.Substring(fieldStart, fieldEnd - fieldStart);
                    int originalStart = fieldStart;
                    MangleReference(ref _csharp, reference, ref fieldStart, ref fieldEnd);
                    fieldMatchIndex += fieldStart - originalStart;
                }
            }
        }

        /// <summary>
        /// Rewrites the reference occupying [_start, _end) into its new form and moves _end to the
        /// end of the replacement; _start is never changed. Instance members are left alone here. A
        /// method reference is rewritten only when its span ends with ')', because its argument
        /// list is found by walking back from _end - 1 to the matching '('.
        /// </summary>
        public void MangleReference(ref string _csharp, string _reference, ref int _start, ref int _end)
        {
            if (IsInstance)
                return;

            if (IsMethod && !_reference.EndsWith(')'))
                return;

            if (RequiresHelper)
            {
                HelperClasses.FlagRequired();
            }

            string memberAccess;
            string staticAccess;
            // C++ output uses "->" for member access and "::" for static access; other targets use
            // "." for both.
            if (LanguageSettings.TargetIsCPlusPlus)
            {
                memberAccess = "->";
                staticAccess = "::";
            }
            else
            {
                memberAccess = ".";
                staticAccess = ".";
            }

            if (NewIsInstance)
            {
                if (IsMethod)
                {
                    // A static call turned into an instance call needs InstanceArgumentIndex to
                    // choose the receiver. With no arguments, or fewer arguments than that index,
                    // the text is left unchanged. For example, "(list, x)" with index 1 gives the
                    // receiver "list", which in C++ becomes "list->" + NewName + postfix + the
                    // rebuilt arguments.
                    if (InstanceArgumentIndex < 1)
                        return;

                    int openParenthesisIndex = CodeSnippetInfo.GetMatchingOpeningDelimiter(_csharp, _end - 1);
                    if (openParenthesisIndex == -1)
                        return;

                    string parameters = CodeSnippetInfo.GetTextBetweenDelimiters(_csharp, openParenthesisIndex);
                    if (parameters.Length > 0)
                    {
                        List<string> arguments = ConversionSupport.split(parameters, ',', false);
                        if (arguments.Count < InstanceArgumentIndex)
                            return;

                        string instance = arguments[InstanceArgumentIndex - 1].Trim();
                        string mangled;
                        if (NewIsMethod)
                        {
                            // The list is rebuilt from the NewArguments template, so the receiver
                            // argument appears in it again only if the template refers to it.
                            string newArguments = BuildNewArguments(_csharp, openParenthesisIndex, "");
                            mangled = instance + memberAccess + NewName + MethodManglers.MangledNamePostfix + newArguments;
                        }
                        else
                        {
                            mangled = instance + memberAccess + NewName + MethodManglers.MangledNamePostfix;
                        }

                        _csharp = StringFunctions.ReplaceSubstring(_csharp, _start, _end - _start, mangled);
                        _end = _start + mangled.Length;
                        return;
                    }
                }
            }
            else
            {
                // For static targets, a method either stays a method with rebuilt arguments,
                // becomes "new NewQualifier(...)" when NewIsConstructor is set, or becomes a plain
                // qualified member. A field either becomes a call or stays a qualified member. For
                // example, in C++ with NewQualifier "std", NewName "max" and NewArguments "A1,
                // A2", "Math.max(a, b)" becomes "std::max" + postfix + "(a, b)".
                string mangled;
                if (IsMethod)
                {
                    if (NewIsMethod)
                    {
                        int openParenthesisIndex = CodeSnippetInfo.GetMatchingOpeningDelimiter(_csharp, _end - 1);
                        if (openParenthesisIndex == -1)
                            return;

                        string newArguments = BuildNewArguments(_csharp, openParenthesisIndex, "");
                        mangled = NewQualifier + staticAccess + NewName + MethodManglers.MangledNamePostfix + newArguments;
                    }
                    else if (NewIsConstructor)
                    {
                        int openParenthesisIndex = CodeSnippetInfo.GetMatchingOpeningDelimiter(_csharp, _end - 1);
                        if (openParenthesisIndex == -1)
                            return;

                        string newArguments = BuildNewArguments(_csharp, openParenthesisIndex, "");
                        mangled = JavaKeywords.New + " " + NewQualifier + newArguments;
                    }
                    else
                    {
                        mangled = NewQualifier + staticAccess + NewName + MethodManglers.MangledNamePostfix;
                    }
                }
                else if (NewIsMethod)
                {
                    // A field reference has no arguments of its own, so the template is used word
                    // for word, with no "A<n>" substitution.
                    string newArguments = "(" + NewArguments + ")";
                    mangled = NewQualifier + staticAccess + NewName + MethodManglers.MangledNamePostfix + newArguments;
                }
                else
                {
                    mangled = NewQualifier + staticAccess + NewName + MethodManglers.MangledNamePostfix;
                }

                _csharp = StringFunctions.ReplaceSubstring(_csharp, _start, _end - _start, mangled);
                // _end moves to the end of the inserted text so the caller can continue scanning
                // after it.
                _end = _start + mangled.Length;
            }
        }

        /// <summary>
        /// Public entry point; it passes null and false for the private overload's extra
        /// parameters.
        /// </summary>
        public bool TryMangleInstanceReference(ref string _csharp, string _instance, ref int _start, ref int _end)
        {
            int count = 0;
            return TryMangleInstanceReference(ref _csharp, _instance, ref _start, ref _end, null, ref count, null, false, false);
        }

        /// <summary>
        /// Tries to rewrite an instance access in which _end indexes the '.' that follows the
        /// receiver expression starting at _start. It checks that ".MethodName(" (optionally with
        /// type arguments) follows, or a bare ".MethodName" for fields, checks the argument count,
        /// and only then edits. A false result means the text is untouched. On true the text is
        /// rewritten, and for static targets _end is set just past NewQualifier.
        /// </summary>
        private bool TryMangleInstanceReference(ref string _csharp, string _instance, ref int _start, ref int _end, List<string> _lines, ref int _lineIndex, StringBuilder _output, bool _flag1, bool _flag2)
        {
            if (!IsInstance)
                return false;

            // Nothing can follow the receiver when _end is at or past the end of the text.
            if (_end >= _csharp.Length)
                return false;

            string staticAccess;
            if (LanguageSettings.TargetIsCPlusPlus)
            {
                staticAccess = "::";
            }
            else
            {
                staticAccess = ".";
            }

            int openParenthesisIndex = -1;
            if (IsMethod)
            {
                if (ConversionSupport.MatchExists(_csharp, _end, "." + MethodName + "<", false, true))
                {
                    // For a generic call ".name<T>(...)", the '(' is taken after the matching '>'
                    // and must be the next non-whitespace character; an unmatched '<' rejects the
                    // reference.
                    int openAngleIndex = _csharp.IndexOf('<', _end);
                    int closingAngleIndex = CodeSnippetInfo.GetMatchingAngleBracket(_csharp, openAngleIndex);
                    if (closingAngleIndex == -1)
                        return false;

                    if (closingAngleIndex + 1 >= _csharp.Length || ConversionSupport.NextNonWhitespaceChar(_csharp, closingAngleIndex + 1) != '(')
                        return false;

                    openParenthesisIndex = _csharp.IndexOf('(', closingAngleIndex + 1);
                }
                else if (!ConversionSupport.MatchExists(_csharp, _end, "." + MethodName + "(", false, true))
                {
                    return false;
                }

                // Position of "(" right after ".MethodName" when no type arguments precede it.
                if (openParenthesisIndex == -1)
                    openParenthesisIndex = _end + 1 + MethodName.Length;
                // The same count rule as elsewhere applies: an empty list needs Parameters 0,
                // otherwise the comma-split count must equal Parameters.
                string parameters = CodeSnippetInfo.GetTextBetweenDelimiters(_csharp, openParenthesisIndex);
                if (parameters.Length == 0)
                {
                    if (Parameters > 0)
                        return false;
                }
                else if (ConversionSupport.split(parameters, ',', false).Count != Parameters)
                {
                    return false;
                }
            }
            else if (!ConversionSupport.MatchExists(_csharp, _end, "." + MethodName, false, true) || ConversionSupport.MatchExists(_csharp, _end, "." + MethodName + "(", false, true) || ConversionSupport.MatchExists(_csharp, _end, "." + MethodName + "<", false, true))
            {
                // A field needs ".MethodName" right after the receiver, and it is rejected when
                // '(' or '<' follows, since that would make it a call.
                return false;
            }

            if (RequiresHelper)
            {
                HelperClasses.FlagRequired();
            }

            // Argument edits come before the name swap because they lie to the right of the name;
            // swapping the name first would shift openParenthesisIndex and memberEndIndex whenever
            // the lengths differ.
            if (NewIsInstance)
            {
                string mangled = NewName + MethodManglers.MangledNamePostfix;
                if (IsMethod)
                {
                    if (NewIsMethod)
                        ReplaceArguments(ref _csharp, openParenthesisIndex, _instance);
                    else
                        RemoveArguments(ref _csharp, openParenthesisIndex);
                }
                else if (NewIsMethod)
                {
                    // memberEndIndex is just past ".MethodName": for "s.len" with _end 1 it is 1 +
                    // 1 + 3 = 5, where "(NewArguments)" is inserted.
                    int memberEndIndex = _end + ".".Length + MethodName.Length;
                    if (memberEndIndex == _csharp.Length)
                        _csharp = _csharp + "(" + NewArguments + ")";
                    else
                        _csharp = _csharp.Insert(memberEndIndex, "(" + NewArguments + ")");
                }
                // Only the MethodName characters after the '.' are replaced, so the receiver, the
                // '.' and any type arguments stay in place. For example, "s.foo(x)" with NewName
                // "bar" becomes "s.bar" + postfix followed by the rebuilt list.
                _csharp = StringFunctions.ReplaceSubstring(_csharp, _end + 1, MethodName.Length, mangled);
            }
            else
            {
                if (IsMethod)
                {
                    if (NewIsMethod)
                        ReplaceArguments(ref _csharp, openParenthesisIndex, _instance);
                    else
                        RemoveArguments(ref _csharp, openParenthesisIndex);

                    string mangled = NewQualifier + staticAccess + NewName + MethodManglers.MangledNamePostfix;
                    // The span from _start up to '(' covers the receiver, the '.', the name and
                    // any type arguments, and all of it becomes the qualified name. The receiver
                    // survives only as the _instance value placed for the InstanceArgument token.
                    // For example, "obj.foo(x)" with NewQualifier "Q", NewName "bar" and
                    // NewArguments "instance, A1" becomes "Q::bar" + postfix + "(obj, x)" in C++.
                    _csharp = StringFunctions.ReplaceSubstring(_csharp, _start, openParenthesisIndex - _start, mangled);
                }
                else
                {
                    string mangled = NewQualifier + staticAccess + NewName + MethodManglers.MangledNamePostfix;
                    int memberEndIndex = _end + ".".Length + MethodName.Length;
                    if (NewIsMethod)
                    {
                        if (memberEndIndex == _csharp.Length)
                            _csharp = _csharp + "(" + NewArguments + ")";
                        else
                            _csharp = _csharp.Insert(memberEndIndex, "(" + NewArguments + ")");
                    }
                    _csharp = StringFunctions.ReplaceSubstring(_csharp, _start, memberEndIndex - _start, mangled);
                }
                // _end marks the end of the new qualifier, not the end of the whole replacement.
                _end = _start + NewQualifier.Length;
            }
            return true;
        }

        /// <summary>
        /// Drops the whole parenthesized list, including both delimiters; when no matching ')' is
        /// found the text is unchanged.
        /// </summary>
        private void RemoveArguments(ref string _csharp, int _openParenthesisIndex)
        {
            int closingParenthesisIndex = CodeSnippetInfo.GetMatchingDelimiter(_csharp, _openParenthesisIndex);
            if (closingParenthesisIndex > -1)
            {
                _csharp = _csharp.Remove(_openParenthesisIndex, 1 + closingParenthesisIndex - _openParenthesisIndex);
            }
        }

        /// <summary>
        /// Swaps the whole "(...)" span for the list built by BuildNewArguments, using _instance
        /// for the InstanceArgument token; the text is unchanged when no matching ')' is found.
        /// </summary>
        private void ReplaceArguments(ref string _csharp, int _openParenthesisIndex, string _instance)
        {
            int closingParenthesisIndex = CodeSnippetInfo.GetMatchingDelimiter(_csharp, _openParenthesisIndex);
            if (closingParenthesisIndex > -1)
            {
                string arguments = BuildNewArguments(_csharp, _openParenthesisIndex, _instance);
                _csharp = StringFunctions.ReplaceSubstring(_csharp, _openParenthesisIndex, 1 + closingParenthesisIndex - _openParenthesisIndex, arguments);
            }
        }

        /// <summary>
        /// Builds the new parenthesized argument list from the NewArguments template and the
        /// original arguments inside the '(' at _openParenthesisIndex. For example, "(x, y)" with
        /// template "A2, 0, instance" and _instance "obj" gives "(y, 0, obj)". An empty template
        /// yields "()", dropping the original arguments, and an index of -1 returns the template
        /// without parentheses.
        /// </summary>
        private string BuildNewArguments(string _csharp, int _openParenthesisIndex, string _instance)
        {
            if (_openParenthesisIndex == -1)
                return NewArguments;

            string arguments = "(";
            if (NewArguments.Length > 0)
            {
                string parameters = CodeSnippetInfo.GetTextBetweenDelimiters(_csharp, _openParenthesisIndex);
                List<string> originalArguments;
                if (parameters.Length > 0)
                    originalArguments = ConversionSupport.split(parameters, ',', false);
                else
                    originalArguments = null;

                List<string> templates = ConversionSupport.split(NewArguments, ',', false);
                for (int i = 0; i < templates.Count; ++i)
                {
                    if (i > 0)
                        arguments += ", ";

                    templates[i] = templates[i].Trim();
                    // "A<n>" tokens (upper or lower case A) are 1-based; an index past the
                    // original argument count appends nothing for that slot.
                    if (templates[i].ToUpper().StartsWith('A') && NumberParser.IsInteger(templates[i].Substring(1)))
                    {
                        int argumentIndex = NumberParser.ParseInt(templates[i].Substring(1)) - 1;
                        if (argumentIndex < originalArguments.Count)
                            arguments += originalArguments[argumentIndex].Trim();
                    }
                    else if (templates[i] == MethodManglers.InstanceArgument)
                    {
                        arguments += _instance;
                    }
                    else
                    {
                        arguments += templates[i];
                    }
                }
            }
            return arguments + ")";
        }
    }
}
