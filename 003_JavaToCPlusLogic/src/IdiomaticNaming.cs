/*
 * Renames namespaces, types, methods, fields, locals, constants and enum values in converted
 * source text, using naming conventions stored in Settings. Python targets get their own defaults
 * for underscores and constant case. AddNamespace fills a shared static list of namespace names
 * whose converted form differs, and ConvertNamespaces then rewrites those names in one line at a
 * time. Reset empties that list; until it is called, names added earlier stay in effect. Every
 * TryConvert method strips a leading '@', runs ConvertName with the matching convention, and
 * returns true only when the text really changes.
 */
using System;
using System.Collections.Generic;

public static class IdiomaticNaming
{
  /// <summary>
  /// Shared across calls. A single name is stored as given, and a qualified name is stored with
  /// "::" separators. Each qualified name sits ahead of any entry that is its leading part. Only
  /// names that the convention changes are kept.
  /// </summary>
  private static readonly List<string> convertedNamespaces = new List<string>();

  public static void Reset()
  {
    convertedNamespaces.Clear();
  }

  private const string UseLeadingUnderscoreForPrivateFieldsKey = "use_leading_underscore_for_private_fields";

  public static bool UseLeadingUnderscoreForPrivateFields
  {
    get
    {
      // Conversion.TargetIsPython is passed as the fallback, so Python targets and other targets
      // get different defaults.
      return Settings.GetBool(UseLeadingUnderscoreForPrivateFieldsKey, Conversion.TargetIsPython);
    }
    set
    {
      Settings.SetBool(UseLeadingUnderscoreForPrivateFieldsKey, value);
    }
  }

  private const string UseLeadingUnderscoreForPrivateClassConstantsKey = "use_leading_underscore_for_private_class_constants";

  public static bool UseLeadingUnderscoreForPrivateClassConstants
  {
    get
    {
      return Settings.GetBool(UseLeadingUnderscoreForPrivateClassConstantsKey, false);
    }
    set
    {
      Settings.SetBool(UseLeadingUnderscoreForPrivateClassConstantsKey, value);
    }
  }

  public static void AddNamespace(string name)
  {
    if (!Conversion.SourceIsJava)
    {
      // For non-Java sources a dotted name is also split recursively. "A.B.C" adds "A", then
      // "B.C"; "B.C" in turn adds "B" and "C" before itself; "A.B.C" is added last.
      int index = name.IndexOf('.');
      if (index > -1)
      {
        AddNamespace(name.Substring(0, index));
        AddNamespace(name.Substring(index + 1));
      }
    }

    if (!convertedNamespaces.Contains(name))
    {
      // A name is kept only when TryConvertNamespaceName reports that the convention changes it,
      // since an unchanged name needs no rewriting.
      if (TryConvertNamespaceName(name, out string newName))
      {
        // Put bigger named Namespace, Type, or Method names at the beginning of the list.
        if (name.IndexOf('.') > 0)
        {
          bool inserted = false;
          for (int i = 0; i < convertedNamespaces.Count; i++)
          {
            // Entries are compared with their "::" turned back into '.'. With "A" at index 0,
            // "A.B.C" is stored as "A::B::C" at index 0, so ConvertNamespaces meets the longer
            // form first.
            if (StringOps.StartsWithOrdinal(name, convertedNamespaces[i].Replace("::", ".") + "."))
            {
              inserted = true;
              convertedNamespaces.Insert(i, name.Replace(".", "::"));
              break;
            }
          }
          if (!inserted)
            convertedNamespaces.Add(name.Replace(".", "::"));
        }
        else
          convertedNamespaces.Add(name);
      }
    }
  }

  private const string NamespaceNamingKey = "namespace_idiomatic_naming";

  /// <summary>
  /// Rewrites line in place. Does nothing while NamespaceNaming is None.
  /// </summary>
  public static void ConvertNamespaces(ref string line)
  {
    if (NamespaceNaming != NamingConvention.None)
    {
      foreach (string type in convertedNamespaces)
      {
        int index = -1;
        // Each search resumes one character past the previous hit, whether or not that hit was
        // replaced. The loop ends when IndexOfWord returns -1.
        while ((index = WordSearch.IndexOfWord(line, type, index + 1, true)) > -1)
        {
          // Cancellation returns at once, and line keeps only the replacements made so far.
          if (AppCore.CancelRequested)
            return;
          // Only occurrences that are unqualified, or qualified by DorbevoGlobalScope, are
          // converted. Other qualified matches are skipped, and the search resumes one character
          // later.
          if (IdentifierHelper.IsPrecededByScopeResolution(line, index, out int scopeResolutionIndex))
          {
            // scopeResolutionIndex points at the '.' or at the first character of "::" or "->", so
            // the qualifier is read from the character before it. In "x.DorbevoGlobalScope::N" the
            // qualifier read is "x.DorbevoGlobalScope", which does not match.
            if (IdentifierHelper.GetQualifiedIdentifierBackwards(line, scopeResolutionIndex - 1) != "DorbevoGlobalScope")
              continue;
          }

          // A hit counts as a namespace when the line opens with the target's namespace or import
          // keyword, or when the next non-space character after the name is '.'. Targets not
          // handled below get no replacement.
          bool isNamespace = false;
          if (Conversion.TargetIsVB)
          {
            if (WordSearch.StartsWithWord(line, 0, "Namespace ", true, true) || WordSearch.StartsWithWord(line, 0, "Imports ", true, true))
              isNamespace = true;
            else if (WordSearch.NextNonSpaceChar(line, index + type.Length) == '.')
              isNamespace = true;

            if (isNamespace)
              line = StringOps.ReplaceAt(line, index, type.Length, ConvertNamespaceName(type));
          }
          else if (Conversion.TargetIsCSharp)
          {
            // For C#, a line opening with "using " counts only when it ends with ';'.
            if (WordSearch.StartsWithWord(line, 0, "namespace ", true, true) || line.EndsWith(';') && WordSearch.StartsWithWord(line, 0, "using ", true, true))
              isNamespace = true;
            else if (WordSearch.NextNonSpaceChar(line, index + type.Length) == '.')
              isNamespace = true;

            if (isNamespace)
              line = StringOps.ReplaceAt(line, index, type.Length, ConvertNamespaceName(type));
          }
          else if (Conversion.TargetIsCPlusPlus)
          {
            // C++ also accepts a hit that is directly followed by "::".
            if (WordSearch.StartsWithWord(line, 0, "namespace ", true, true) || line.EndsWith(';') && WordSearch.StartsWithWord(line, 0, "using ", true, true))
              isNamespace = true;
            else if (WordSearch.NextNonSpaceChar(line, index + type.Length) == '.')
              isNamespace = true;
            else if (WordSearch.StartsWithWord(line, index + type.Length, "::", false, true))
              isNamespace = true;

            if (isNamespace)
              line = StringOps.ReplaceAt(line, index, type.Length, ConvertNamespaceName(type));
          }
          else if (Conversion.TargetIsPython)
          {
            // Python uses lines starting with "class " or "from " as namespace contexts.
            if (WordSearch.StartsWithWord(line, 0, "class ", true, true) || WordSearch.StartsWithWord(line, 0, "from ", true, true))
              isNamespace = true;
            else if (WordSearch.NextNonSpaceChar(line, index + type.Length) == '.')
              isNamespace = true;

            if (isNamespace)
            {
              string converted = ConvertNamespaceName(type);
              line = StringOps.ReplaceAt(line, index, type.Length, converted);
            }
          }
        }
      }
    }
  }

  public static NamingConvention NamespaceNaming
  {
    get
    {
      // The stored text is mapped through NamingConventionNames, with "None" as the fallback, so
      // an unset key turns namespace renaming off.
      return Settings.GetEnum<NamingConvention>(NamespaceNamingKey, nameof(NamingConvention.None), NamingConventionNames);
    }
    set
    {
      Settings.SetEnum<NamingConvention>(NamespaceNamingKey, value);
    }
  }

  private const string MethodNamingKey = "method_idiomatic_naming";

  public static NamingConvention MethodNaming
  {
    get
    {
      return Settings.GetEnum<NamingConvention>(MethodNamingKey, nameof(NamingConvention.None), NamingConventionNames);
    }
    set
    {
      Settings.SetEnum<NamingConvention>( MethodNamingKey, value);
    }
  }

  /// <summary>
  /// Lists the five convention names that the getters here accept, None included.
  /// </summary>
  private static readonly IReadOnlyDictionary<string, NamingConvention> NamingConventionNames = new Dictionary<string, NamingConvention>() { { nameof(NamingConvention.LowerCamelCase), NamingConvention.LowerCamelCase }, { nameof(NamingConvention.UpperCamelCase), NamingConvention.UpperCamelCase }, { nameof(NamingConvention.SnakeCase), NamingConvention.SnakeCase }, { nameof(NamingConvention.AllCaps), NamingConvention.AllCaps }, { nameof(NamingConvention.None), NamingConvention.None } };
  private const string FieldNamingKey = "field_idiomatic_naming";

  public static NamingConvention FieldNaming
  {
    get
    {
      return Settings.GetEnum<NamingConvention>(FieldNamingKey, nameof(NamingConvention.None), NamingConventionNames);
    }
    set
    {
      Settings.SetEnum<NamingConvention>(FieldNamingKey, value);
    }
  }

  private const string LocalNamingKey = "local_idiomatic_naming";

  public static NamingConvention LocalNaming
  {
    get
    {
      return Settings.GetEnum<NamingConvention>(LocalNamingKey, nameof(NamingConvention.None), NamingConventionNames);
    }
    set
    {
      Settings.SetEnum<NamingConvention>(LocalNamingKey, value);
    }
  }

  private const string ClassConstantNamingKey = "class_constant_idiomatic_naming";

  public static NamingConvention ClassConstantNaming
  {
    get
    {
      // Python targets fall back to AllCaps for class constants, and other targets fall back to
      // None.
      if (Conversion.TargetIsPython)
        return Settings.GetEnum<NamingConvention>(ClassConstantNamingKey, nameof(NamingConvention.AllCaps), NamingConventionNames);
      else
        return Settings.GetEnum<NamingConvention>(ClassConstantNamingKey, nameof(NamingConvention.None), NamingConventionNames);
    }
    set
    {
      Settings.SetEnum<NamingConvention>(ClassConstantNamingKey, value);
    }
  }

  private const string LocalConstantNamingKey = "local_constant_naming_convention";

  public static NamingConvention LocalConstantNaming
  {
    get
    {
      if (Conversion.TargetIsPython)
        return Settings.GetEnum<NamingConvention>(LocalConstantNamingKey, nameof(NamingConvention.AllCaps), NamingConventionNames);
      else
        return Settings.GetEnum<NamingConvention>(LocalConstantNamingKey, nameof(NamingConvention.None), NamingConventionNames);
    }
    set
    {
      Settings.SetEnum<NamingConvention>(LocalConstantNamingKey, value);
    }
  }

  private const string EnumValueNamingKey = "enum_value_idiomatic_naming";

  public static NamingConvention EnumValueNaming
  {
    get
    {
      if (Conversion.TargetIsPython)
        return Settings.GetEnum<NamingConvention>(EnumValueNamingKey, nameof(NamingConvention.AllCaps), NamingConventionNames);
      else
        return Settings.GetEnum<NamingConvention>(EnumValueNamingKey, nameof(NamingConvention.None), NamingConventionNames);
    }
    set
    {
      Settings.SetEnum<NamingConvention>( EnumValueNamingKey, value);
    }
  }

  private const string TypeNamingKey = "type_idiomatic_naming";

  public static NamingConvention TypeNaming
  {
    get
    {
      return Settings.GetEnum<NamingConvention>(TypeNamingKey, nameof(NamingConvention.None), NamingConventionNames);
    }
    set
    {
      Settings.SetEnum<NamingConvention>(TypeNamingKey, value);
    }
  }

  /// <summary>
  /// Converts each part of a namespace name to the namespace naming convention.
  /// </summary>
  /// <param name="name">The namespace name to convert.</param>
  /// <returns>The converted namespace name.</returns>
  public static string ConvertNamespaceName(string name)
  {
    // Under C++, each "::" part is converted on its own and the parts are rejoined with "::".
    // Under UpperCamelCase, "my_app::net_util" becomes "MyApp::NetUtil". A C++ name without "::"
    // is converted as one piece.
    if (Conversion.TargetIsCPlusPlus)
    {
      if (StringOps.IndexOfOrdinal(name, "::") > -1)
      {
        name = name.Replace("::", ".");
        var parts = WordSearch.Split(name, '.', false);
        string converted = "";
        for (int i = 0; i < parts.Count; i++)
        {
          if (i > 0) converted += "::";
          converted += ConvertName(parts[i], NamespaceNaming);
        }
        return converted;
      }

      return ConvertName(name, NamespaceNaming);
    }
    else if (name.IndexOf('.') > -1)
    {
      // Other targets split the name on '.', convert each segment, and rejoin the segments with
      // '.'.
      var split = WordSearch.Split(name, '.', false);
      string result = "";
      for (int i = 0; i < split.Count; i++)
      {
        if (i > 0) result += ".";
        result += ConvertName(split[i], NamespaceNaming);
      }
      return result;
    }

    return ConvertName(name, NamespaceNaming);
  }

  /// <summary>
  /// Converts a name to the given naming convention, prefixing '@' when the result is a keyword.
  /// </summary>
  /// <param name="name">The name to convert.</param>
  /// <param name="convention">The naming convention to follow.</param>
  /// <returns>The new name in the appropriate case.</returns>
  private static string ConvertName(string name, NamingConvention convention)
  {
    // None, or any unlisted convention, returns name untouched with no keyword check. A converted
    // result that Keywords.IsKeyword recognises comes back with an '@' prefix.
    string result;
    switch (convention)
    {
      case NamingConvention.LowerCamelCase:
        result = ToLowerCamelCase(name);
        break;
      case NamingConvention.UpperCamelCase:
        result = ToUpperCamelCase(name);
        break;
      case NamingConvention.SnakeCase:
        result = ToSnakeCase(name);
        break;
      case NamingConvention.AllCaps:
        result = ToAllCaps(name);
        break;
      default:
        return name;
    }

    if (Keywords.IsKeyword(result))
      return "@" + result;
    return result;
  }

  public static bool TryConvertTypeName(string name, out string newName)
  {
    // The result is compared with its '@' stripped, so a name that only gains a keyword escape
    // counts as unchanged. "@class" under LowerCamelCase becomes "class", then "@class", then
    // compares equal, so the method returns false. On false, newName is "".
    name = name.TrimStart('@');
    string interfaceType = ConvertName(name, TypeNaming);
    if (interfaceType.TrimStart('@') != name)
    {
      newName = interfaceType;
      return true;
    }
    newName = "";
    return false;
  }

  public static string ConvertLocalName(string name, bool isConstant)
  {
    string result;
    // Because the TryConvert methods set result to "" on false, an empty return means no rename is
    // needed.
    if (isConstant)
      TryConvertLocalConstantName(name, out result);
    else
      TryConvertLocalName(name, out result);
    return result;
  }

  public static string ConvertFieldName(string name, bool isConstant, bool isPrivate)
  {
    string result;
    // Constants follow the class-constant rules. A non-constant equal to Keywords.SelfName or
    // Keywords.BaseName is never renamed and yields "".
    if (isConstant)
      TryConvertClassConstantName(name, isPrivate, out result);
    else if (name != Keywords.SelfName && name != Keywords.BaseName)
      TryConvertFieldName(name, isPrivate, out result);
    else
      result = "";
    return result;
  }

  public static bool TryConvertFieldName(string name, bool isPrivate, out string newName)
  {
    name = name.TrimStart('@');
    string variableType = ConvertName(name, FieldNaming);
    // The underscore is added after conversion, and not when the result already starts with '_' or
    // '@'. Under SnakeCase, private "maxSize" becomes "max_size" and then "_max_size". With
    // convention None, "count" becomes "_count" and still returns true.
    if (isPrivate && UseLeadingUnderscoreForPrivateFields && !variableType.StartsWith('_') && !variableType.StartsWith('@'))
      variableType = "_" + variableType;
    if (variableType.TrimStart('@') != name)
    {
      newName = variableType;
      return true;
    }
    newName = "";
    return false;
  }

  public static string ConvertMethodName(string name, bool isPrivate)
  {
    if (Conversion.SourceIsJava)
    {
      // Some names return "" for each source language: Java "finalize" and "close", VB "Finalize"
      // and "Dispose", and C# "Dispose".
      if (name == "finalize" || name == "close")
        return "";
    }
    else if (Conversion.SourceIsVB)
    {
      if (name == "Finalize" || name == "Dispose")
        return "";
    }
    else if (Conversion.SourceIsCSharp)
    {
      if (name == "Dispose")
        return "";
    }

    if (TryConvertMethodName(name, isPrivate, out string result))
      return result;
    return "";
  }

  public static bool TryConvertMethodName(string name, bool isPrivate, out string newName)
  {
    name = name.TrimStart('@');
    string type = ConvertName(name, MethodNaming);
    if (type.TrimStart('@') != name)
    {
      newName = type;
      return true;
    }
    newName = "";
    return false;
  }

  public static bool TryConvertClassConstantName(string name, bool isPrivate, out string newName)
  {
    name = name.TrimStart('@');
    string constant = ConvertName(name, ClassConstantNaming);
    // Uses the same underscore rule as fields, with its own setting. Under AllCaps, private
    // "MAX_SIZE" stays "MAX_SIZE", gains the underscore to become "_MAX_SIZE", and so returns
    // true.
    if (isPrivate && UseLeadingUnderscoreForPrivateClassConstants && !constant.StartsWith('_') && !constant.StartsWith('@'))
      constant = "_" + constant;
    if (constant.TrimStart('@') != name)
    {
      newName = constant;
      return true;
    }
    newName = "";
    return false;
  }

  private static bool TryConvertLocalConstantName(string name, out string newName)
  {
    name = name.TrimStart('@');
    string localConstant = ConvertName(name, LocalConstantNaming);
    if (localConstant.TrimStart('@') != name)
    {
      newName = localConstant;
      return true;
    }
    newName = "";
    return false;
  }

  public static bool TryConvertEnumValueName(string name, out string newName)
  {
    name = name.TrimStart('@');
    string enumValue = ConvertName(name, EnumValueNaming);
    if (enumValue.TrimStart('@') != name)
    {
      newName = enumValue;
      return true;
    }
    newName = "";
    return false;
  }

  public static bool TryConvertLocalName(string name, out string newName)
  {
    name = name.TrimStart('@');
    string local = ConvertName(name, LocalNaming);
    if (local.TrimStart('@') != name)
    {
      newName = local;
      return true;
    }
    newName = "";
    return false;
  }

  public static bool TryConvertNamespaceName(string name, out string newName)
  {
    name = name.TrimStart('@');
    string type = ConvertName(name, NamespaceNaming);
    if (type.TrimStart('@') != name)
    {
      newName = type;
      return true;
    }
    newName = "";
    return false;
  }

  private static string ToUpperCamelCase(string name)
  {
    // name must be non-empty because name[0] is read first. One leading underscore is dropped
    // unless it is the whole name. The other three case converters do the same.
    if (name[0] == '_' && name.Length > 1)
      name = name.Substring(1);

    if (name.Length == 1)
      return name.ToUpper();

    // An all-capital name with no underscore is returned as is, so "URL" stays "URL". One with
    // underscores is lowercased first, so "MAX_SIZE" becomes "MaxSize".
    if (name == name.ToUpper())
    {
      if (name.IndexOf('_') == -1)
        return name;
      else
        name = name.ToLower();
    }

    string newName;
    if (IdentifierHelper.IsIdentifierLetter(name[0]))
      newName = char.ToUpper(name[0]).ToString();
    else
      newName = name[0].ToString();

    for (int i = 1; i < name.Length; i++)
    {
      // An underscore before a letter is dropped and the letter is capitalised, so "user_id"
      // becomes "UserId". An underscore before a digit is kept, so "var_2" becomes "Var_2".
      if (name[i] == '_' && i + 1 < name.Length && IdentifierHelper.IsIdentifierLetter(name[i + 1]))
      {
        newName += char.ToUpper(name[i + 1]);
        i++;
      }
      else if (name[i] == '.' && i + 1 < name.Length && IdentifierHelper.IsIdentifierLetter(name[i + 1]))
      {
        // A dot before a letter is kept and the letter is capitalised, so "my.app" becomes
        // "My.App".
        newName += "." + char.ToUpper(name[i + 1]);
        i++;
      }
      else
        newName += name[i];
    }

    return newName;
  }

  private static string ToLowerCamelCase(string name)
  {
    if (name[0] == '_' && name.Length > 1)
      name = name.Substring(1);

    if (name.Length == 1)
      return name.ToLower();

    // An all-capital name without underscores only has its first letter lowered, so "URL" becomes
    // "uRL". Dots get no special handling here.
    if (name == name.ToUpper())
    {
      if (name.IndexOf('_') == -1)
        return char.ToLower(name[0]) + name.Substring(1);
      else
        name = name.ToLower();
    }

    string newName;
    if (IdentifierHelper.IsIdentifierLetter(name[0]))
      newName = char.ToLower(name[0]).ToString();
    else
      newName = name[0].ToString();

    for (int i = 1; i < name.Length; i++)
    {
      if (name[i] == '_' && i + 1 < name.Length && IdentifierHelper.IsIdentifierLetter(name[i + 1]))
      {
        newName += char.ToUpper(name[i + 1]);
        i++;
      }
      else
        newName += name[i];
    }

    return newName;
  }

  private static string ToSnakeCase(string name)
  {
    if (name[0] == '_' && name.Length > 1)
      name = name.Substring(1);

    if (name.Length == 1)
      return name.ToLower();

    // Any all-capital name is simply lowercased, which covers both "URL" and "MAX_SIZE".
    if (name == name.ToUpper())
      return name.ToLower();

    string newName;
    if (IdentifierHelper.IsIdentifierLetter(name[0]))
      newName = char.ToLower(name[0]).ToString();
    else
      newName = name[0].ToString();

    // An underscore is inserted only where a lower-case letter is followed by a capital, so a run
    // of capitals stays together: "getHTTPResponse" becomes "get_httpresponse". A digit resets
    // wasLower, so "value2Max" becomes "value2max".
    bool wasLower = false, wasUnderscore = false;
    for (int i = 1; i < name.Length; i++)
    {
      if (IdentifierHelper.IsIdentifierLetter(name[i]))
      {
        if (char.IsUpper(name[i]))
        {
          if (!wasUnderscore)
          {
            // Add an underscore between a lower-case and an upper-case letter.
            if (wasLower)
              newName += "_";
          }
          wasLower = false;
        }
        else
          wasLower = true;

        newName += char.ToLower(name[i]);
        wasUnderscore = false;
      }
      else if (name[i] == '_')
      {
        newName += name[i];
        wasUnderscore = true;
        wasLower = false;
      }
      else
      {
        newName += name[i];
        wasUnderscore = false;
        wasLower = false;
      }
    }

    return newName;
  }

  /// <summary>
  /// This converter has no single-character or all-capital shortcut, so "MAX_SIZE" passes through
  /// unchanged.
  /// </summary>
  private static string ToAllCaps(string name)
  {
    if (name[0] == '_' && name.Length > 1)
      name = name.Substring(1);

    string newName = "";
    for (int i = 0; i < name.Length; i++)
    {
      // The underscore is skipped when the previous character is '_' or a capital. "maxSize"
      // becomes "MAX_SIZE", "getHTTPResponse" becomes "GET_HTTPRESPONSE", and "v2X" becomes
      // "V2_X".
      if (i > 0 && char.IsUpper(name[i]) && name[i - 1] != '_' && !char.IsUpper(name[i - 1]))
        newName += "_";

      if (IdentifierHelper.IsIdentifierLetter(name[i]))
        newName += char.ToUpper(name[i]);
      else
        newName += name[i];
    }

    return newName;
  }

  public static void ConvertTypeNames(ref string line)
  {
    if (TypeNaming == NamingConvention.None)
      return;

    // Records the conversions made on this line. The key is the original simple or qualified name
    // and the value is its converted form. Later qualified hits pass these pairs through
    // WordSearch.ReplaceWord before namespace matching.
    var typeConversions = new Dictionary<string, string>();

    foreach (TypeEntry csharpPair in TypeRegistry.Instance.Types)
    {
      // A type whose name the convention leaves unchanged is skipped entirely.
      if (TryConvertTypeName(csharpPair.Name, out string convertedType))
      {
        int index = -1;
        while ((index = WordSearch.IndexOfWord(line, csharpPair.Name, index + 1, true)) > -1)
        {
          if (AppCore.CancelRequested)
            return;

          int end = index + csharpPair.Name.Length;
          string fullType;
          int fullStart;
          // For a qualified hit, the text from the qualifier's start to the end of the name, such
          // as "a.b.Foo", is what TypeMatching checks against the type's namespace. An unqualified
          // hit is checked by its bare name.
          if (IdentifierHelper.IsPrecededByScopeResolution(line, index, out int scopeResolutionOperatorIndex))
          {
            var qualifier = IdentifierHelper.GetQualifiedIdentifierBackwards(line, scopeResolutionOperatorIndex - 1);
            fullStart = StringOps.FindQualifierStart(line, qualifier, scopeResolutionOperatorIndex);
            fullType = line.Substring(fullStart, end - fullStart);

            foreach (string key in typeConversions.Keys)
              fullType = WordSearch.ReplaceWord(fullType, typeConversions[key], key, false, true);
          }
          else
          {
            fullStart = index;  
            fullType = csharpPair.Name;
          }

          if (TypeMatching.Matches(fullType, csharpPair.Namespace) && !TypeMatching.IsExcluded(line, fullStart, fullType, false))
          {
            // Only the simple name at index is replaced; the qualifier text stays as written.
            line = StringOps.ReplaceAt(line, index, csharpPair.Name.Length, convertedType);

            // Under LowerCamelCase, a match on "a.Foo" records "a.Foo" with the value "a.foo". A
            // bare match records only the simple name, and TryAdd keeps the first entry if that
            // name comes up again.
            if (fullType.Length > csharpPair.Name.Length && StringOps.EndsWithOrdinal(fullType, "." + csharpPair.Name))
            {
              if (!typeConversions.ContainsKey(fullType))
              {
                var converted = fullType.Substring(0, fullType.Length - ("." + csharpPair.Name).Length);
                typeConversions.Add(fullType, converted + "." + convertedType);
              }
            }
            else
              typeConversions.TryAdd(csharpPair.Name, convertedType);
          }
        }
      }
    }
  }

  // The names other passes use for the members above.
  public static void Release() => Reset();

  /// <summary>
  /// These wrappers keep the TryConvert contract: true with the new spelling, or false with "".
  /// </summary>
  public static bool TryRenameMethod(string name, bool isPrivate, out string newName) => TryConvertMethodName(name, isPrivate, out newName);

  public static bool TryRenameLocal(string name, out string newName) => TryConvertLocalName(name, out newName);

  /// <summary>
  /// Type names take no scope flag, so scopeFlag does not change the result.
  /// </summary>
  public static bool TryRenameType(string name, bool scopeFlag, out string newName) => TryConvertTypeName(name, out newName);
}
