/*
 * Keeps conversion options in process-wide static state and moves them to and from XML-like text.
 * ImportFromXml checks for an <options> section and then fills each store in turn: named simple
 * options, bypass types, stack-allocated types, string replacements and type/member replacements.
 * It finds tag positions with DorbevoText.GetStartOfSection rather than with an XML parser, and
 * ExportToXml writes the same sections back. Simple options are stored as text, and the typed
 * Get/Set overloads convert bool, int and enum values to and from that text. Several setters keep
 * the caller's collection as the live store, so ClearOptions and later imports act on that same
 * object.
 */
using System.Text;

namespace JavaToCPlusLogic;

public static class DorbevoOptions
{
	/// <summary>
	/// Groups every option store in one object. The setters for bypass, type, member and
	/// stack-allocated types swap a new reference into a field here, and ClearOptions empties
	/// whichever objects are current at the time.
	/// </summary>
	private sealed class StaticFields
	{
		public Dictionary<string, string> _simpleOptions;
		public List<StringReplacement> _stringReplacements;
		public List<string> _bypassConversionTypesIn;
		public Dictionary<string, string> _typeReplacementsIn;
		public Dictionary<string, List<TypeMemberConversion>> _typeMemberReplacementsIn;
		public List<StackAllocatedType> _stackAllocatedTypes;

		public StaticFields()
		{
			_simpleOptions = [];
			_stringReplacements = [];
			_bypassConversionTypesIn = [];
			_typeReplacementsIn = [];
			_typeMemberReplacementsIn = [];
			_stackAllocatedTypes = [];
		}
	}

	private static readonly StaticFields _staticFields = new StaticFields();

	public const string MsBuildSdkProjectType = "Microsoft.NET.Sdk";
	public const string MsBuildSdkWindowsFormsProjectType = "Microsoft.NET.Sdk - WindowsForms";
	public const string MsBuildSdkWpfProjectType = "Microsoft.NET.Sdk - WPF";
	public const string MsBuildSdkWebProjectType = "Microsoft.NET.Sdk.Web";
	public const string TargetDotNetCore = "Microsoft.NETCore.App";
	public const string TargetWindowsDesktop = "Microsoft.WindowsDesktop.App";
	public const string TargetAspNetCore = "Microsoft.AspNetCore.App";

	public static string ProjectSdk { get; private set; } = "";
	private static string _guiDotNetFramework = "";
	private static string _guiTargetPlatform = "";
	private static string _solutionName = "";

	/// <summary>
	/// Only stores the four values. None of them is written by ExportToXml or reset by
	/// ClearOptions.
	/// </summary>
	public static void SetSolutionOptions(string projectSdk, string guiDotNetFramework, string guiTargetPlatform, string solutionName)
	{
		ProjectSdk = projectSdk;
		_guiDotNetFramework = guiDotNetFramework;
		_guiTargetPlatform = guiTargetPlatform;
		_solutionName = solutionName;
	}

	/// <summary>
	/// Runs as the last step of ClearOptions.
	/// </summary>
	public static void AfterClearOptions()
	{
	}

	/// <summary>
	/// Returns false with cleanUp set to true only when no &lt;options&gt; section is found. If any
	/// import step throws, the method returns false with cleanUp still false, and the stores
	/// already filled by earlier steps keep their new contents.
	/// </summary>
	public static bool ImportFromXml(string projectOptionsXml, out bool cleanUp)
	{
		cleanUp = false;
		DorbevoLogger.Log("+ DorbevoOptions.ImportFromXml");

		try
		{
			// The check only needs "<options>" to appear; nothing here looks for a closing
			// </options>.
			if (DorbevoText.GetStartOfSection(projectOptionsXml, "<options>") == -1)
			{
				cleanUp = true;

				DorbevoLogger.Log("- DorbevoOptions.ImportFromXml - bad format");
				return false;
			}
			else
			{
				// ImportSimpleOptions always empties the simple options first. The other steps
				// clear their store only when both the opening and closing tags of their section
				// are present, so a missing section leaves that store as it was.
				ImportSimpleOptions(projectOptionsXml);
				ImportBypassConversionTypes(projectOptionsXml);
				ImportStackAllocatedTypes(projectOptionsXml);
				ImportStringReplacements(projectOptionsXml);
				ImportTypeReplacements(projectOptionsXml);

				DorbevoLogger.Log("- DorbevoOptions.ImportFromXml");
				return true;
			}
		}
		catch (Exception e)
		{
			// The message is logged and control falls through to return false.
			DorbevoLogger.Log($"- DorbevoOptions.ImportFromXml - exception: {e.Message}");
		}

		return false;
	}

	/// <summary>
	/// Wraps the section strings in &lt;options&gt; in this order: simple, bypass, stack-allocated,
	/// string replacement, type replacement. The result has the shape ImportFromXml looks for.
	/// </summary>
	public static string ExportToXml
	{
		get { return @$"<options>{SimpleOptionsXml}
{ExportBypassConversionTypesXml}
{StackAllocatedTypesXml}
{StringReplacementsXml}
{TypeReplacementsXml}
</options>"; }
	}

	/// <summary>
	/// Empties all six stores in place. Where a setter has swapped in a caller's collection, that
	/// caller's object is emptied too. ProjectSdk and the other solution values are left alone.
	/// </summary>
	public static void ClearOptions()
	{
		_staticFields._simpleOptions.Clear();
		_staticFields._bypassConversionTypesIn.Clear();
		_staticFields._stringReplacements.Clear();
		_staticFields._typeReplacementsIn.Clear();
		_staticFields._typeMemberReplacementsIn.Clear();
		_staticFields._stackAllocatedTypes.Clear();
		AfterClearOptions();
	}

	/// <summary>
	/// A key that is present returns its stored text, even when that text is empty; the default is
	/// used only for a missing key.
	/// </summary>
	public static string GetOption(string option, string defaultValue)
	{
		if (_staticFields._simpleOptions.TryGetValue(option, out var value))
		{
			return value;
		}

		return defaultValue;
	}

	/// <summary>
	/// The stored text must be accepted by Convert.ToBoolean, which takes "true" or "false" in any
	/// letter case and throws FormatException for anything else.
	/// </summary>
	public static bool GetOption(string option, bool defaultValue)
	{
		return Convert.ToBoolean(GetOption(option, defaultValue ? "true" : "false"));
	}

	/// <summary>
	/// int.Parse throws for stored text that isn't an integer, for example "abc". A missing option
	/// round-trips the default through ToString and back.
	/// </summary>
	public static int GetOption(string option, int defaultValue)
	{
		return int.Parse(GetOption(option, defaultValue.ToString()));
	}

	/// <summary>
	/// Maps the stored text through valuesDictionary. Unknown text, or any exception during the
	/// lookup, falls back to valuesDictionary[defaultValueText], so defaultValueText must be a key
	/// there or KeyNotFoundException escapes. Example: with keys "Fast" and "Slow" and default
	/// "Slow", stored "Fast" returns the Fast value and stored "Medium" returns the Slow value.
	/// </summary>
	public static T GetOption<T>(string option, string defaultValueText, IReadOnlyDictionary<string, T> valuesDictionary) where T : struct
	{
		try
		{
			string value = GetOption(option, defaultValueText);
			if (valuesDictionary.TryGetValue(value, out T value2))
			{
				return value2;
			}

			return valuesDictionary[defaultValueText];
		}
		catch
		{
			return valuesDictionary[defaultValueText];
		}
	}

	/// <summary>
	/// Adds the key or overwrites its value, so each key holds at most one value.
	/// </summary>
	public static void SetOption(string option, string value)
	{
		if (_staticFields._simpleOptions.ContainsKey(option))
		{
			_staticFields._simpleOptions[option] = value;
		}
		else
		{
			_staticFields._simpleOptions.Add(option, value);
		}
	}

	public static void SetOption(string option, bool value)
	{
		SetOption(option, value ? "true" : "false");
	}

	public static void SetOption(string option, int value)
	{
		SetOption(option, value.ToString());
	}

	/// <summary>
	/// Stores the enum member's name via ToString only when Enum.IsDefined accepts the value. An
	/// undefined value leaves any earlier setting unchanged. A T that isn't an enum type makes
	/// Enum.IsDefined throw ArgumentException.
	/// </summary>
	public static void SetOption<T>(string option, T value)
	{
		if (Enum.IsDefined(typeof(T), value))
		{
			SetOption(option, value.ToString());
		}
	}

	/// <summary>
	/// Once the key is removed, the next GetOption call returns the default its caller passes.
	/// </summary>
	public static void ResetOption(string option)
	{
		if (_staticFields._simpleOptions.ContainsKey(option))
		{
			_staticFields._simpleOptions.Remove(option);
		}
	}

	internal static bool HasOption(string option)
	{
		return _staticFields._simpleOptions.ContainsKey(option);
	}

	/// <summary>
	/// Keys are written in sorted order, so the output doesn't depend on insertion order. Keys pass
	/// through TextToHtml, while values are written as stored.
	/// </summary>
	private static string SimpleOptionsXml
	{
		get
		{
			StringBuilder optionsSb = new StringBuilder();
			optionsSb.Append("\r\n  <simple_options>");
			List<string> keys = _staticFields._simpleOptions.Keys.ToList();
			keys.Sort();

			foreach (string key in keys)
			{
				var keyCode = key.TextToHtml();
				optionsSb.Append(@$"
    <{keyCode}>{_staticFields._simpleOptions[key]}</{keyCode}>");
			}

			optionsSb.Append("\r\n  </simple_options>");
			return optionsSb.ToString();
		}
	}

	/// <summary>
	/// Treats each tag inside &lt;simple_options&gt; as one key and the text up to its matching
	/// closing tag as the value, without attributes or nesting. Example: for "&lt;a&gt;1&lt;/a&gt;"
	/// with '&lt;' at index i, the key is "a", the closing tag starts at i+4, the value is "1", and
	/// i becomes i+5, so the next '&lt;' search begins past the closing tag.
	/// </summary>
	private static void ImportSimpleOptions(string bigString)
	{
		_staticFields._simpleOptions.Clear();

		int optionsSectionStart = DorbevoText.GetStartOfSection(bigString, "<simple_options>");
		if (optionsSectionStart > -1)
		{
			// The closing tag is searched for without its '>', starting from the section start.
			int optionsSectionEnd = DorbevoText.GetStartOfSection(bigString, "</simple_options", optionsSectionStart);
			if (optionsSectionEnd > -1)
			{
				for (int i = bigString.IndexOf('<', optionsSectionStart + 1); i > -1 && i < optionsSectionEnd; i = bigString.IndexOf('<', i + 1))
				{
					// The key is everything between '<' and the next '>', trimmed. If the matching
					// closing tag isn't found before the section end, i is not moved and the scan
					// goes on at the next '<'.
					int endOfTag1 = bigString.IndexOf('>', i);
					string optionKey = bigString.Substring(i + 1, endOfTag1 - i - 1).Trim();

					int endOfValue = DorbevoText.GetStartOfSection(bigString, "</" + optionKey + ">", endOfTag1);
					if (endOfValue > -1 && endOfValue < optionsSectionEnd)
					{
						string optionValue;
						// An element written as <key></key> yields the empty string.
						if (endOfValue == endOfTag1 + 1)
						{
							optionValue = "";
						}
						else
						{
							optionValue = bigString.Substring(endOfTag1 + 1, endOfValue - endOfTag1 - 1);
						}

						// If a key appears more than once, the first value wins.
						if (!_staticFields._simpleOptions.ContainsKey(optionKey))
						{
							_staticFields._simpleOptions.Add(optionKey, optionValue);
						}

						i = endOfValue + optionKey.Length;
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds one StringReplacement per &lt;replacement&gt; block that starts before the section
	/// end. Each flag is true only for the exact text "true", so a missing flag or "True" gives
	/// false. The loop stops at a block that has no closing tag.
	/// </summary>
	private static void ImportStringReplacements(string bigString)
	{
		int stringReplacementsSectionStart = DorbevoText.GetStartOfSection(bigString, "<string_replacements>");
		if (stringReplacementsSectionStart > -1)
		{
			int stringReplacementsSectionEnd = DorbevoText.GetStartOfSection(bigString, "</string_replacements", stringReplacementsSectionStart);
			if (stringReplacementsSectionEnd > -1)
			{
				_staticFields._stringReplacements.Clear();

				// Each search begins one past i, which is the block end once i has been moved
				// there.
				for (int i = DorbevoText.GetStartOfSection(bigString, "<replacement>", stringReplacementsSectionStart + 1); i > -1 && i < stringReplacementsSectionEnd; i = DorbevoText.GetStartOfSection(bigString, "<replacement>", i + 1))
				{
					int endOfSection = DorbevoText.GetStartOfSection(bigString, "</replacement>", i);
					if (endOfSection == -1)
					{
						break;
					}

					string find = bigString.GetValue("find", i, endOfSection);
					string replace = bigString.GetValue("replace", i, endOfSection);
					bool active = bigString.GetValue("active", i, endOfSection) == "true";
					bool regex = bigString.GetValue("regex", i, endOfSection) == "true";
					bool matchCase = bigString.GetValue("match_case", i, endOfSection) == "true";
					bool matchInStringLiterals = bigString.GetValue("match_in_string_literals", i, endOfSection) == "true";
					bool matchInComments = bigString.GetValue("match_in_comments", i, endOfSection) == "true";
					bool matchWholeWord = bigString.GetValue("match_whole_word", i, endOfSection) == "true";
					bool postConversion = bigString.GetValue("post_conversion", i, endOfSection) == "true";
					// The constructor takes the flags in a different order from the XML: active,
					// postConversion, matchCase, matchWholeWord, matchInComments,
					// matchInStringLiterals, regex.
					_staticFields._stringReplacements.Add(new StringReplacement(find, replace, active, postConversion, matchCase, matchWholeWord, matchInComments, matchInStringLiterals, regex));
					i = endOfSection;
				}
			}
		}
	}

	/// <summary>
	/// Writes one &lt;replacement&gt; block per entry in list order, with a blank line between
	/// blocks. The element names must match the ones ImportStringReplacements reads.
	/// </summary>
	private static string StringReplacementsXml
	{
		get
		{
			StringBuilder optionsSb = new StringBuilder();
			optionsSb.Append("\r\n  <string_replacements>");
			bool first = true;

			foreach (StringReplacement repl in _staticFields._stringReplacements)
			{
				if (!first)
				{
					optionsSb.Append("\r\n");
				}
				else
				{
					first = false;
				}
				optionsSb.Append("\r\n    <replacement>");
				optionsSb.Append(@$"
      <find>{repl._find}</find>");
				optionsSb.Append(@$"
      <replace>{repl._replace}</replace>");
				optionsSb.Append(@$"
      <active>{(repl._active ? "true" : "false")}</active>");
				optionsSb.Append(@$"
      <regex>{(repl._regex ? "true" : "false")}</regex>");
				optionsSb.Append(@$"
      <match_case>{(repl._matchCase ? "true" : "false")}</match_case>");
				optionsSb.Append(@$"
      <match_in_string_literals>{(repl._matchInStringLiterals ? "true" : "false")}</match_in_string_literals>");
				optionsSb.Append(@$"
      <match_in_comments>{(repl._matchInComments ? "true" : "false")}</match_in_comments>");
				optionsSb.Append(@$"
      <match_whole_word>{(repl._matchWholeWord ? "true" : "false")}</match_whole_word>");
				optionsSb.Append(@$"
      <post_conversion>{(repl._postConversion ? "true" : "false")}</post_conversion>");
				optionsSb.Append("\r\n    </replacement>");
			}

			optionsSb.Append("\r\n  </string_replacements>");
			return optionsSb.ToString();
		}
	}

	public static IReadOnlyList<StringReplacement> StringReplacements
	{
		get { return _staticFields._stringReplacements; }
	}

	/// <summary>
	/// Copies the entries into the existing list in two passes: first those whose find text
	/// contains a newline, then the rest, keeping the given order within each group. Example: [A
	/// "x", B "a\nb", C "y"] becomes [B, A, C]. Unlike the other setters, it doesn't keep the
	/// caller's list, and the import doesn't apply this ordering.
	/// </summary>
	public static void SetStringReplacements(List<StringReplacement> value)
	{
		_staticFields._stringReplacements.Clear();
		foreach (var speed in new string[] { "multiline", "singleline" })
		{
			foreach (var rep in value)
			{
				// A find text counts as multiline only when it contains a line feed; a lone
				// carriage return doesn't count.
				var multiline = rep._find.IndexOf('\n') > -1;
				// Together the two conditions admit an entry only in its matching pass: multiline
				// finds in the "multiline" pass and single-line finds in the "singleline" pass.
				if (!multiline || speed != "singleline")
				{
					if (multiline || speed != "multiline")
					{
						_staticFields._stringReplacements.Add(rep);
					}
				}
			}
		}
	}

	private static string ExportBypassConversionTypesXml
	{
		get
		{
			StringBuilder optionsSb = new StringBuilder();
			optionsSb.Append("\r\n  <bypass_conversion_types>");
			foreach (var type in _staticFields._bypassConversionTypesIn)
			{
				optionsSb.Append(@$"
    <type>{type}</type>");
			}
			optionsSb.Append("\r\n  </bypass_conversion_types>");
			return optionsSb.ToString();
		}
	}

	/// <summary>
	/// Collects the text of each &lt;type&gt; element inside &lt;bypass_conversion_types&gt;, in
	/// order and keeping duplicates. The search stops at the section end, so &lt;type&gt; elements
	/// from other sections aren't picked up.
	/// </summary>
	private static void ImportBypassConversionTypes(string bigString)
	{
		int stringReplacementsSectionStart = DorbevoText.GetStartOfSection(bigString, "<bypass_conversion_types>");
		if (stringReplacementsSectionStart > -1)
		{
			int stringReplacementsSectionEnd = DorbevoText.GetStartOfSection(bigString, "</bypass_conversion_types", stringReplacementsSectionStart);
			if (stringReplacementsSectionEnd > -1)
			{
				_staticFields._bypassConversionTypesIn.Clear();

				for (int i = DorbevoText.GetStartOfSection(bigString, "<type>", stringReplacementsSectionStart + 1); i > -1 && i < stringReplacementsSectionEnd; i = DorbevoText.GetStartOfSection(bigString, "<type>", i + 1))
				{
					int endOfSection = DorbevoText.GetStartOfSection(bigString, "</type>", i);
					if (endOfSection == -1)
					{
						break;
					}

					string type = bigString.GetValue("type", i, endOfSection);
					_staticFields._bypassConversionTypesIn.Add(type);
				}
			}
		}
	}

	public static IReadOnlyList<string> BypassConversionTypes
	{
		get { return _staticFields._bypassConversionTypesIn; }
	}

	/// <summary>
	/// Keeps the caller's list itself as the store, so later changes to that list, and
	/// ClearOptions, act on the same object.
	/// </summary>
	public static void SetBypassConversionTypes(List<string> value)
	{
		_staticFields._bypassConversionTypesIn = value;
	}

	/// <summary>
	/// For each &lt;type&gt; block, normalises both names, records the pair, then reads every
	/// &lt;member&gt; block inside it into a TypeMemberConversion list keyed by the normalised
	/// original type. A type with no members gets no entry in the member dictionary.
	/// </summary>
	private static void ImportTypeReplacements(string bigString)
	{
		int typeReplacementsSectionStart = DorbevoText.GetStartOfSection(bigString, "<type_replacements>");
		if (typeReplacementsSectionStart > -1)
		{
			int typeReplacementsSectionEnd = DorbevoText.GetStartOfSection(bigString, "</type_replacements", typeReplacementsSectionStart);
			if (typeReplacementsSectionEnd > -1)
			{
				_staticFields._typeReplacementsIn.Clear();
				_staticFields._typeMemberReplacementsIn.Clear();

				for (int i = DorbevoText.GetStartOfSection(bigString, "<type>", typeReplacementsSectionStart + 1); i > -1 && i < typeReplacementsSectionEnd; i = DorbevoText.GetStartOfSection(bigString, "<type>", i + 1))
				{
					int endOfSection = DorbevoText.GetStartOfSection(bigString, "</type>", i);
					if (endOfSection == -1)
					{
						break;
					}

					string originalType = bigString.GetValue("original_type", i, endOfSection);
					string replacementType = bigString.GetValue("replacement_type", i, endOfSection);
					// Both names are passed by ref and may be rewritten, so the dictionary key is
					// the converted original type rather than the text in the file. The member
					// lists use the same converted key.
					DorbevoReplacer.ConvertFullSignature(ref originalType, ref replacementType);

					// A second block for the same original type ends the whole import here, so
					// neither that block nor any later type block is read.
					if (_staticFields._typeReplacementsIn.ContainsKey(originalType))
					{
						return;
					}

					_staticFields._typeReplacementsIn.Add(originalType, replacementType);

					// The member search starts just after the type's opening tag and stops at that
					// type's closing tag, so members belong only to the enclosing type.
					for (int j = DorbevoText.GetStartOfSection(bigString, "<member>", i + 1); j > -1 && j < endOfSection; j = DorbevoText.GetStartOfSection(bigString, "<member>", j + 1))
					{
						int endOfMemberSection = DorbevoText.GetStartOfSection(bigString, "</member>", j);
						if (endOfMemberSection == -1)
						{
							break;
						}

						string originalName = bigString.GetValue("original_name", j, endOfMemberSection);
						bool originalInstance = bigString.GetValue("original_instance", j, endOfMemberSection) == "true";
						bool originalMethod = bigString.GetValue("original_method", j, endOfMemberSection) == "true";
						bool originalConstructor = bigString.GetValue("original_constructor", j, endOfMemberSection) == "true";
						var originalArgumentCount = bigString.GetValue("original_argument_count", j, endOfMemberSection).ToInt();
						bool includeCommentedOriginalStatement = bigString.GetValue("include_commented_original_statement", j, endOfMemberSection) == "true";
						var argumentPosition = bigString.GetValue("argument_becoming_instance", j, endOfMemberSection).ToInt();

						string replacementName = bigString.GetValue("replacement_name", j, endOfMemberSection);
						bool replacementInstance = bigString.GetValue("replacement_instance", j, endOfMemberSection) == "true";
						bool replacementMethod = bigString.GetValue("replacement_method", j, endOfMemberSection) == "true";
						bool replacementConstructor = bigString.GetValue("replacement_constructor", j, endOfMemberSection) == "true";
						string replacementClass = bigString.GetValue("replacement_class", j, endOfMemberSection);
						string replacementArgumentList = bigString.GetValue("replacement_argument_list", j, endOfMemberSection);

						// TryAdd creates the list on the type's first member; later members are
						// appended to it.
						_staticFields._typeMemberReplacementsIn.TryAdd(originalType, new List<TypeMemberConversion>());
						// The constructor takes argumentPosition after replacementClass, not in
						// XML order.
						_staticFields._typeMemberReplacementsIn[originalType].Add(new TypeMemberConversion(originalName, originalInstance, originalMethod, originalConstructor, originalArgumentCount, replacementName, replacementInstance, replacementMethod, replacementConstructor, replacementClass, argumentPosition, includeCommentedOriginalStatement, replacementArgumentList));

						j = endOfMemberSection;
					}

					i = endOfSection;
				}
			}
		}
	}

	/// <summary>
	/// Members come from TypeMemberReplacements under each type DorbevoReplacer lists. Member
	/// entries keyed by a type that DorbevoReplacer doesn't list are therefore left out of the
	/// output.
	/// </summary>
	private static string TypeReplacementsXml
	{
		get
		{
			StringBuilder optionsSb = new StringBuilder();
			optionsSb.Append("\r\n  <type_replacements>");
			bool first = true;
			// The type list comes from DorbevoReplacer, while member lists come from this class.
			// A type with no member entry is written with an empty <members> element.
			foreach (var originalType in DorbevoReplacer.TypeReplacementKeys)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					optionsSb.Append("\r\n");
				}
				optionsSb.Append("\r\n    <type>");
				optionsSb.Append(@$"
      <original_type>{originalType}</original_type>");
				optionsSb.Append(@$"
      <replacement_type>{DorbevoReplacer.TypeReplacement(originalType)}</replacement_type>");
				optionsSb.Append(@$"
      <members>");
				var typeMemberReplacements = TypeMemberReplacements;
				if (typeMemberReplacements.ContainsKey(originalType))
				{
					bool firstMember = true;
					foreach (var typeMember in typeMemberReplacements[originalType])
					{
						if (firstMember)
						{
							firstMember = false;
						}
						else
						{
							optionsSb.Append("\r\n");
						}

						// Some element names map to differently named properties:
						// include_commented_original_statement from
						// OriginalCommentedOriginalStatement, argument_becoming_instance from
						// OriginalArgumentBecomingInstance, and replacement_name from
						// OriginalReplacementName.
						optionsSb.Append("\r\n        <member>");
						optionsSb.Append(@$"
          <original_name>{typeMember.OriginalMemberName}</original_name>");
						optionsSb.Append(@$"
          <original_instance>{(typeMember.OriginalInstance ? "true" : "false")}</original_instance>");
						optionsSb.Append(@$"
          <original_method>{(typeMember.OriginalMethod ? "true" : "false")}</original_method>");
						optionsSb.Append(@$"
          <original_constructor>{(typeMember.OriginalConstructor ? "true" : "false")}</original_constructor>");
						optionsSb.Append(@$"
          <original_argument_count>{typeMember.OriginalArgumentCount.ToString()}</original_argument_count>");
						optionsSb.Append(@$"
          <include_commented_original_statement>{(typeMember.OriginalCommentedOriginalStatement ? "true" : "false")}</include_commented_original_statement>");
						optionsSb.Append(@$"
          <argument_becoming_instance>{typeMember.OriginalArgumentBecomingInstance.ToString()}</argument_becoming_instance>");
						optionsSb.Append(@$"
          <replacement_name>{typeMember.OriginalReplacementName}</replacement_name>");
						optionsSb.Append(@$"
          <replacement_instance>{(typeMember.ReplacementInstance ? "true" : "false")}</replacement_instance>");
						optionsSb.Append(@$"
          <replacement_method>{(typeMember.ReplacementMethod ? "true" : "false")}</replacement_method>");
						optionsSb.Append(@$"
          <replacement_constructor>{(typeMember.ReplacementConstructor ? "true" : "false")}</replacement_constructor>");
						optionsSb.Append(@$"
          <replacement_class>{typeMember.ReplacementClass}</replacement_class>");
						optionsSb.Append(@$"
          <replacement_argument_list>{typeMember.ReplacementArgumentList}</replacement_argument_list>");
						optionsSb.Append("\r\n        </member>");
					}
				}
				optionsSb.Append(@$"
      </members>");
				optionsSb.Append("\r\n    </type>");
			}

			optionsSb.Append("\r\n  </type_replacements>");
			return optionsSb.ToString();
		}
	}

	/// <summary>
	/// This is a read-only view of the live dictionary, but the List objects inside it are shared
	/// with the store and can still be changed.
	/// </summary>
	public static IReadOnlyDictionary<string, List<TypeMemberConversion>> TypeMemberReplacements
	{
		get { return _staticFields._typeMemberReplacementsIn; }
	}

	/// <summary>
	/// Builds a new dictionary and new lists, filling each list with every entry's Copy, so adding
	/// or removing entries in the result leaves the store unchanged.
	/// </summary>
	public static Dictionary<string, List<TypeMemberConversion>> CopyOfTypeMemberReplacements
	{
		get
		{
			Dictionary<string, List<TypeMemberConversion>> copyDictionary = [];
			foreach (var entry in _staticFields._typeMemberReplacementsIn)
			{
				List<TypeMemberConversion> copyList = [];
				copyDictionary.Add(entry.Key, copyList);
				foreach (TypeMemberConversion tuple in _staticFields._typeMemberReplacementsIn[entry.Key])
				{
					copyList.Add(tuple.Copy);
				}
			}

			return copyDictionary;
		}
	}

	/// <summary>
	/// Like SetBypassConversionTypes, it stores the caller's dictionary itself.
	/// </summary>
	public static void SetTypeMemberReplacements(Dictionary<string, List<TypeMemberConversion>> value)
	{
		_staticFields._typeMemberReplacementsIn = value;
	}

	public static IReadOnlyDictionary<string, string> TypeReplacements
	{
		get { return _staticFields._typeReplacementsIn; }
	}

	/// <summary>
	/// Returns a new dictionary with the same string pairs; since strings are immutable, edits to
	/// the copy never reach the store.
	/// </summary>
	public static Dictionary<string, string> CopyOfTypeReplacements
	{
		get
		{
			Dictionary<string, string> copyDictionary = [];
			foreach (var entry in _staticFields._typeReplacementsIn)
			{
				copyDictionary.Add(entry.Key, entry.Value);
			}

			return copyDictionary;
		}
	}

	/// <summary>
	/// Stores the caller's dictionary itself, as SetTypeMemberReplacements does.
	/// </summary>
	public static void SetTypeReplacements(Dictionary<string, string> value)
	{
		_staticFields._typeReplacementsIn = value;
	}

	/// <summary>
	/// Reads one StackAllocatedType per &lt;type&gt; block inside &lt;stack_allocation_types&gt;.
	/// fully_qualified_type gives the type; value_parameters_are_const,
	/// parameters_are_always_reference and variables_are_reference_if_possible give the three
	/// flags, in that constructor order. Each flag is true only for the exact text "true".
	/// </summary>
	private static void ImportStackAllocatedTypes(string bigString)
	{
		int stackAllocationTypesSectionStart = DorbevoText.GetStartOfSection(bigString, "<stack_allocation_types>");
		if (stackAllocationTypesSectionStart > -1)
		{
			int stackAllocationTypesSectionEnd = DorbevoText.GetStartOfSection(bigString, "</stack_allocation_types", stackAllocationTypesSectionStart);
			if (stackAllocationTypesSectionEnd > -1)
			{
				_staticFields._stackAllocatedTypes.Clear();

				for (int i = DorbevoText.GetStartOfSection(bigString, "<type>", stackAllocationTypesSectionStart + 1); i > -1 && i < stackAllocationTypesSectionEnd; i = DorbevoText.GetStartOfSection(bigString, "<type>", i + 1))
				{
					int endOfSection = DorbevoText.GetStartOfSection(bigString, "</type>", i);
					if (endOfSection == -1)
					{
						break;
					}

					string type = bigString.GetValue("fully_qualified_type", i, endOfSection);
					bool byValParametersAreConst = bigString.GetValue("value_parameters_are_const", i, endOfSection) == "true";
					bool parametersAreAlwaysReference = bigString.GetValue("parameters_are_always_reference", i, endOfSection) == "true";
					bool localVariablesAreReferenceWherePossible = bigString.GetValue("variables_are_reference_if_possible", i, endOfSection) == "true";
					_staticFields._stackAllocatedTypes.Add(new StackAllocatedType(type, byValParametersAreConst, parametersAreAlwaysReference, localVariablesAreReferenceWherePossible));
					i = endOfSection;
				}
			}
		}
	}

	/// <summary>
	/// Writes the flags in a different order from the one the import reads them in. Each is read
	/// back by its tag name within the block, so their order inside a block doesn't matter.
	/// </summary>
	private static string StackAllocatedTypesXml
	{
		get
		{
			StringBuilder optionsSb = new StringBuilder();
			optionsSb.Append("\r\n  <stack_allocation_types>");
			bool first = true;

			foreach (StackAllocatedType stackAllocatedType in StackAllocatedTypes)
			{
				if (!first)
				{
					optionsSb.Append("\r\n");
				}
				else
				{
					first = false;
				}
				optionsSb.Append("\r\n    <type>");
				optionsSb.Append(@$"
      <fully_qualified_type>{stackAllocatedType._type}</fully_qualified_type>");
				optionsSb.Append(@$"
      <variables_are_reference_if_possible>{(stackAllocatedType._localVariablesAreReferenceWherePossible ? "true" : "false")}</variables_are_reference_if_possible>");
				optionsSb.Append(@$"
      <parameters_are_always_reference>{(stackAllocatedType._parametersAreAlwaysReference ? "true" : "false")}</parameters_are_always_reference>");
				optionsSb.Append(@$"
      <value_parameters_are_const>{(stackAllocatedType._byValParametersAreConst ? "true" : "false")}</value_parameters_are_const>");
				optionsSb.Append("\r\n    </type>");
			}

			optionsSb.Append("\r\n  </stack_allocation_types>");
			return optionsSb.ToString();
		}
	}

	/// <summary>
	/// Stores the caller's list itself, as the other collection setters do.
	/// </summary>
	public static void SetStackAllocatedTypes(List<StackAllocatedType> value)
	{
		_staticFields._stackAllocatedTypes = value;
	}

	public static IReadOnlyList<StackAllocatedType> StackAllocatedTypes
	{
		get { return _staticFields._stackAllocatedTypes; }
	}

	// The same accessors under the names the option classes call them by.
	public static string GetString(string option, string defaultValue) => GetOption(option, defaultValue);
	public static bool GetBool(string option, bool defaultValue) => GetOption(option, defaultValue);
	public static int GetInt(string option, int defaultValue) => GetOption(option, defaultValue);
	public static T GetEnum<T>(string option, string defaultValueText, IReadOnlyDictionary<string, T> valuesDictionary) where T : struct => GetOption(option, defaultValueText, valuesDictionary);
	public static void SetString(string option, string value) => SetOption(option, value);
	public static void SetBool(string option, bool value) => SetOption(option, value);
	public static void SetInt(string option, int value) => SetOption(option, value);
	public static void SetEnum<T>(string option, T value) => SetOption(option, value);
	public static bool YesNoOption(string option, bool defaultValue) => GetOption(option, defaultValue);
	public static string TextOption(string option, string defaultValue) => GetOption(option, defaultValue);
	public static T ListOption<T>(string option, string defaultValueText, IReadOnlyDictionary<string, T> valuesDictionary) where T : struct => GetOption(option, defaultValueText, valuesDictionary);
	public static void SetYesNoOption(string option, bool value) => SetOption(option, value);
	public static void SetTextOption(string option, string value) => SetOption(option, value);
	public static void SetListOption<T>(string option, T value) => SetOption(option, value);
	public static IReadOnlyList<StackAllocatedType> _forcedStackAllocationList => StackAllocatedTypes;
	public static IReadOnlyList<StringReplacement> _userReplacementStringList => StringReplacements;
	/// <summary>
	/// Defaults aren't stored anywhere. Clearing leaves every simple option missing, so each
	/// GetOption call returns the default its caller passes.
	/// </summary>
	public static void ResetOptionsToDefaults() => ClearOptions();
}
