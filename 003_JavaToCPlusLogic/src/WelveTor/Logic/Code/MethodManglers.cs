/*
 * Queries and batch passes over the shared rule table JavaHelpers.JavaMethodManglersDictionary,
 * which maps a type or namespace key, possibly carrying generic arguments, to its list of
 * MethodMangler rules. The lookup methods pick the rule list whose key matches a qualifier and its
 * generic arguments. TryGetMangleInvocation then tries that list's instance rules on one access
 * until one rewrites it. The batch passes walk every list, sending constructor rules to
 * ManglePerfectMethodMatches and static non-constructor rules to UnmangleReferences.
 */
using System;
using System.Collections.Generic;

using LorriVik_Globals;

using WelveTor.Logic.Support;

namespace WelveTor.Logic.Code
{
    public static class MethodManglers
    {
        /// <summary>
        /// The token in a NewArguments template that BuildNewArguments replaces with the receiver
        /// expression.
        /// </summary>
        public const string InstanceArgument = "instance";
        /// <summary>
        /// Appended to each new name by MangleReference and TryMangleInstanceReference;
        /// RemoveMethodManglePostfix deletes it again.
        /// </summary>
        public const string MangledNamePostfix = "CalneVex";

        /// <summary>
        /// Deletes every occurrence of the postfix anywhere in the text, not only at the ends of
        /// identifiers.
        /// </summary>
        public static void RemoveMethodManglePostfix(ref string csharp)
        {
            csharp = csharp.Replace(MangledNamePostfix, "");
        }

        /// <summary>
        /// Reports only whether some rule under _key matches, via MethodManualConversionMatches.
        /// Constructor queries accept any constructor rule with the same argument count, whatever
        /// _methodName is. A missing key gives false.
        /// </summary>
        public static bool TryGetMethodManglers(Dictionary<string, List<MethodMangler>> _source, string _key, string _methodName, bool _isInstance, bool _isMethod, bool _isConstructor, int _parameters)
        {
            if (_source.TryGetValue(_key, out List<MethodMangler> managlers))
            {
                foreach (MethodMangler mangler in managlers)
                {
                    if (mangler.MethodManualConversionMatches(_methodName, _isConstructor, _isInstance, _isMethod, _parameters))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first static method rule with the same name and argument count under the key
        /// equal to _namespace, or null. Each key is compared for equality, so at most one key's
        /// list is searched.
        /// </summary>
        public static MethodMangler GetMethodMangler(string _namespace, int _parameters, string _methodName)
        {
            if (JavaHelpers.JavaMethodManglersDictionary != null)
            {
                foreach (string key in JavaHelpers.JavaMethodManglersDictionary.Keys)
                {
                    if (key == _namespace)
                    {
                        foreach (MethodMangler mangler in JavaHelpers.JavaMethodManglersDictionary[key])
                        {
                            if (mangler.IsMethod && !mangler.IsInstance && mangler.Parameters == _parameters && mangler.MethodName == _methodName)
                            {
                                return mangler;
                            }
                        }
                    }
                }
            }
            return null;
        }

        public static IReadOnlyList<MethodMangler> GetMangledMethodNames(string _qualifier, string _key)
        {
            return GetMangledMethodNames(_qualifier, _key, null);
        }

        /// <summary>
        /// Returns the rule list of the first key reached whose base name matches _qualifier
        /// through TypeNames.Match, or equals the application class's Qualifier, and whose generic
        /// arguments agree with _key or with _application.Key respectively. It returns null when no
        /// key agrees. Here examine = true means the generic arguments disagree and the key is
        /// skipped.
        /// </summary>
        internal static IReadOnlyList<MethodMangler> GetMangledMethodNames(string _qualifier, string _key, ApplicationClassInfo _application)
        {
            List<string> types = TypeStringParser.GetGenericTypesFromString(_key);
            List<string> applicationTypes;
            if (_application != null)
                applicationTypes = TypeStringParser.GetGenericTypesFromString(_application.Key);
            else
                applicationTypes = null;
            foreach (string namespaceKey in JavaHelpers.JavaMethodManglersDictionary.Keys)
            {
                TypeStringParser.GetGenericTypesAndRemainder(namespaceKey, out string r, out string _, out List<string> genericTypes);

                if (TypeNames.Match(_qualifier, r))
                {
                    bool examine = false;

                    // Generic arguments on only one side count as a mismatch; none on both sides
                    // counts as a match.
                    if (genericTypes == null && types != null)
                        examine = true;
                    else if (genericTypes != null && types == null)
                        examine = true;
                    else if (genericTypes != null && types != null)
                    {
                        if (genericTypes.Count == types.Count)
                        {
                            for (int i = 0; i < genericTypes.Count; ++i)
                            {
                                string d = genericTypes[i].Trim();
                                string s = types[i].Trim();
                                // At each position, a "?" in the table key matches anything, and
                                // equal text matches. Otherwise both sides must map to the same
                                // primitive token, and that token must not be NONE. For example,
                                // table ["?", "int"] against ["String", "int"] matches; lists of
                                // different length never match.
                                if (d == "?" || s == d)
                                    continue;
                                StrictPrimitiveTypes sp = TypeNames.JavaPrimitiveToken(s);
                                StrictPrimitiveTypes dp = TypeNames.JavaPrimitiveToken(d);
                                if (sp == StrictPrimitiveTypes.NONE || (sp != dp))
                                {
                                    examine = true;
                                    break;
                                }
                            }
                        }
                        else
                            examine = true;
                    }

                    if (!examine)
                        return JavaHelpers.JavaMethodManglersDictionary[namespaceKey];
                }

                // The application-class check requires Qualifier to be exactly equal rather than
                // using TypeNames.Match, and compares generic arguments against the class's own
                // Key.
                if (_application != null && _application.Qualifier == r)
                {
                    bool examine = false;

                    if (genericTypes == null && applicationTypes != null)
                        examine = true;
                    else if (genericTypes != null && applicationTypes == null)
                        examine = true;
                    else if (genericTypes != null && applicationTypes != null)
                    {
                        if (genericTypes.Count == applicationTypes.Count)
                        {
                            for (int i = 0; i < genericTypes.Count; ++i)
                            {
                                string d = genericTypes[i].Trim();
                                string s = applicationTypes[i].Trim();
                                if (d == "?" || s == d)
                                    continue;
                                StrictPrimitiveTypes sp = TypeNames.JavaPrimitiveToken(s);
                                StrictPrimitiveTypes dp = TypeNames.JavaPrimitiveToken(d);
                                if (sp == StrictPrimitiveTypes.NONE || (sp != dp))
                                {
                                    examine = true;
                                    break;
                                }
                            }
                        }
                        else
                            examine = true;
                    }

                    if (!examine)
                        return JavaHelpers.JavaMethodManglersDictionary[namespaceKey];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the same way as GetMangledMethodNames, but against every class in _classes,
        /// recomputing each class's generic arguments for each key. When no key matches, a bare
        /// container name is retried once with a "std::" prefix through the two-argument overload,
        /// which does not look at application classes.
        /// </summary>
        internal static IReadOnlyList<MethodMangler> GetMangledMethodNamesIncludingApplicationClassMember(string _qualifier, string _key, IReadOnlyList<ApplicationClassInfo> _classes)
        {
            List<string> types = TypeStringParser.GetGenericTypesFromString(_key);

            foreach (string namespaceKey in JavaHelpers.JavaMethodManglersDictionary.Keys)
            {
                TypeStringParser.GetGenericTypesAndRemainder(namespaceKey, out string r, out string _, out List<string> genericTypes);

                if (TypeNames.Match(_qualifier, r))
                {
                    bool examine = false;

                    if (genericTypes == null && types != null)
                        examine = true;
                    else if (genericTypes != null && types == null)
                        examine = true;
                    else if (genericTypes != null && types != null)
                    {
                        if (genericTypes.Count == types.Count)
                        {
                            for (int i = 0; i < genericTypes.Count; ++i)
                            {
                                string d = genericTypes[i].Trim();
                                string s = types[i].Trim();
                                if (d == "?" || s == d)
                                    continue;
                                StrictPrimitiveTypes sp = TypeNames.JavaPrimitiveToken(s);
                                StrictPrimitiveTypes dp = TypeNames.JavaPrimitiveToken(d);
                                if (sp == StrictPrimitiveTypes.NONE || (sp != dp))
                                {
                                    examine = true;
                                    break;
                                }
                            }
                        }
                        else
                            examine = true;
                    }

                    if (!examine)
                        return JavaHelpers.JavaMethodManglersDictionary[namespaceKey];
                }

                if (_classes != null)
                {
                    foreach (ApplicationClassInfo _application in _classes)
                    {
                        if (_application != null && _application.Qualifier == r)
                        {
                            List<string> applicationTypes = TypeStringParser.GetGenericTypesFromString(_application.Key);
                            bool examine = false;

                            if (genericTypes == null && applicationTypes != null)
                                examine = true;
                            else if (genericTypes != null && applicationTypes == null)
                                examine = true;
                            else if (genericTypes != null && applicationTypes != null)
                            {
                                if (genericTypes.Count == applicationTypes.Count)
                                {
                                    for (int i = 0; i < genericTypes.Count; ++i)
                                    {
                                        string d = genericTypes[i].Trim();
                                        string s = applicationTypes[i].Trim();
                                        if (d == "?" || s == d)
                                            continue;
                                        StrictPrimitiveTypes sp = TypeNames.JavaPrimitiveToken(s);
                                        StrictPrimitiveTypes dp = TypeNames.JavaPrimitiveToken(d);
                                        if (sp == StrictPrimitiveTypes.NONE || (sp != dp))
                                        {
                                            examine = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                    examine = true;
                            }

                            if (!examine)
                                return JavaHelpers.JavaMethodManglersDictionary[namespaceKey];
                        }
                    }
                }
            }
            switch (_qualifier)
            {
                // "string" is retried only with an empty key; with generic arguments it falls
                // through to null.
                case "string":
                    if (_key.Length == 0)
                        return GetMangledMethodNames("std::" + _qualifier, "");
                    break;
                case "vector":
                case "map":
                case "set":
                case "unordered_map":
                case "unordered_set":
                case "list":
                case "pair":
                case "stack":
                case "queue":
                    return GetMangledMethodNames("std::" + _qualifier, _key);
            }
            return null;
        }

        /// <summary>
        /// For each constructor rule, rewrites "new T(...)" with T as the full table key. It then
        /// tries again with the text after the last '.' when TypeNames.Match accepts that text for
        /// the key, so a key "a.b.C" is also tried as "C" in that case. Other rules are skipped.
        /// </summary>
        public static void ManglePerfectMethodMatches(ref string csharp)
        {
            foreach (string _namespace in JavaHelpers.JavaMethodManglersDictionary.Keys)
            {
                foreach (MethodMangler mangler in JavaHelpers.JavaMethodManglersDictionary[_namespace])
                {
                    if (mangler.IsConstructor)
                    {
                        mangler.ManglePerfectMethodMatches(ref csharp, _namespace);

                        int i = _namespace.LastIndexOf('.');
                        if (i > -1)
                        {
                            string innerNS = _namespace.Substring(i + 1);
                            if (TypeNames.Match(innerNS, _namespace))
                            {
                                mangler.ManglePerfectMethodMatches(ref csharp, innerNS);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies every static, non-constructor rule of every key to the text, passing the key as
        /// the namespace and UserCode as the origin; instance and constructor rules are skipped. A
        /// null or empty table returns at once.
        /// </summary>
        public static void UnmangleReferences(ref string csharp, List<string> isMethodParameters, int tangentLevel)
        {
            if (JavaHelpers.JavaMethodManglersDictionary == null || JavaHelpers.JavaMethodManglersDictionary.Count == 0)
                return;

            foreach (string _namespace in JavaHelpers.JavaMethodManglersDictionary.Keys)
            {
                CodeOrigin origin = CodeOrigin.UserCode;
                foreach (MethodMangler mangler in JavaHelpers.JavaMethodManglersDictionary[_namespace])
                {
                    if (!mangler.IsInstance && !mangler.IsConstructor)
                    {
                        mangler.UnmangleReferences(ref csharp, _namespace, isMethodParameters, tangentLevel, origin);
                    }
                }
            }
        }

        /// <summary>
        /// Tries each instance rule in list order on the access at _start/_end, and returns the
        /// first rule that rewrites the text in _mangler along with true. A rule that declines
        /// leaves the text and indices unchanged, so later rules see the original access. A null or
        /// empty list, or no rule accepting, gives false and a null _mangler.
        /// </summary>
        public static bool TryGetMangleInvocation(ref string _csharp, IReadOnlyList<MethodMangler> _manglers, string _instance, ref int _start, ref int _end, out MethodMangler _mangler)
        {
            _mangler = null;
            if (_manglers == null || _manglers.Count == 0)
                return false;

            foreach (MethodMangler mangler in _manglers)
            {
                if (mangler.IsInstance && mangler.TryMangleInstanceReference(ref _csharp, _instance, ref _start, ref _end))
                {
                    _mangler = mangler;
                    return true;
                }
            }
            return false;
        }
    }
}
