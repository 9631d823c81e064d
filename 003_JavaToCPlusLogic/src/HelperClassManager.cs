/// <summary>
/// Keeps a static registry of helper source texts that converted C++ output may need, keyed by
/// HelperClassEnum, and tracks which entries the current conversion has requested and which
/// converters asked for them. During translation, converters call AddHelperClass or Add, which sets
/// the entry's added flag and records ConverterContext.Current's name, and the query methods read
/// those flags. Afterwards, WriteAddedHelperClasses appends every flagged helper to one output
/// string, while AddedHelperClasses builds a standalone file text for each one. Both pick the text
/// from the current string type and smart pointer options. Only WriteAddedHelperClasses clears the
/// flags, so the property returns nothing if it is read after that call.
/// </summary>
public static class HelperClassManager
{
    /// <summary>
    /// One entry per HelperClassEnum value that Initialize registers; enum values with no entry
    /// make every lookup below a no-op or false.
    /// </summary>
    private static readonly Dictionary<HelperClassEnum, HelperClassType> HelperClassTypes;

    static HelperClassManager()
    {
        // The dictionary must exist before Initialize runs, because Initialize clears it before
        // filling it.
        HelperClassTypes = [];
        // Running Initialize here means the registry is filled on first use of the class without
        // any explicit setup call.
        Initialize();
    }

    public static void Initialize()
    {
        // Clearing first lets Initialize be called again to rebuild every entry, which also
        // discards added flags, requesting converters and custom file names set through
        // SetHelperClassFileName.
        HelperClassTypes.Clear();
        // Each HelperClassType constructor reads ConversionSettings.PutHelperClassesInNamespace,
        // so the entries' file names and paths reflect that setting as it stood when Initialize
        // last ran.
        HelperClassTypes.TryAdd(HelperClassEnum.BankersRounding, new(HelperClasses.BankersRoundingHelperClassName, HelperClasses.BankersRoundingHelperClassFileName, HelperClasses.BankersRoundingHelperClassText));
        HelperClassTypes.TryAdd(HelperClassEnum.CloseableInterface, new(HelperClasses.CloseableInterfaceClassName, HelperClasses.CloseableInterfaceFileName, HelperClasses.CloseableInterfaceClassText));
        // An empty text here is never read, because the write methods take this helper's text from
        // ExceptionHelper.ExceptionHelperClassText instead.
        HelperClassTypes.TryAdd(HelperClassEnum.ExceptionHelper, new("", HelperClasses.ExceptionHelperFileName, ""));
        // The FileSystem text is left empty because the write methods choose one of several
        // variants at write time, depending on the string type option.
        HelperClassTypes.TryAdd(HelperClassEnum.FileSystem, new(HelperClasses.FileSystemHelperClassName, HelperClasses.FileSystemHelperClassFileName, ""));
        // MainFunction has no class or file name, and its text comes from
        // HelperTextUtilities.MainFunctionText when written.
        HelperClassTypes.TryAdd(HelperClassEnum.MainFunction, new("", "", ""));
        HelperClassTypes.TryAdd(HelperClassEnum.MathTanHelper, new(MathTanHelper.ClassName, MathTanHelper.FileName, ""));
        HelperClassTypes.TryAdd(HelperClassEnum.Scanner, new(Scanner.ClassName, Scanner.FileName, ""));
        HelperClassTypes.TryAdd(HelperClassEnum.StringBuilderHelper, new(HelperClasses.StringBuilderHelperClassName, HelperClasses.StringBuilderHelperClassFileName, ""));
        HelperClassTypes.TryAdd(HelperClassEnum.StringHelper, new(HelperClasses.StringHelperClassName, HelperClasses.StringHelperClassFileName, ""));
        // BankersRounding and VectorHelper are the only registered helpers that reach the final
        // else branch in both write paths, so they are the only ones whose stored HelperClassText
        // is actually emitted.
        HelperClassTypes.TryAdd(HelperClassEnum.VectorHelper, new(HelperClasses.VectorHelperClassName, HelperClasses.VectorHelperClassFileName, HelperClasses.VectorHelperClassText));
        // Its text depends on the element types registered, so it is taken at write time.
        HelperClassTypes.TryAdd(HelperClassEnum.RectangularVectors, new(RectangularVectors.ClassName, RectangularVectors.FileName, ""));
    }


    /// <summary>
    /// Replaces the file name used for include guards, and the registry does not change. A helper
    /// that isn't registered is ignored silently.
    /// </summary>
    internal static void SetHelperClassFileName(HelperClassEnum helperClass, string helperClassFileName)
    {
        // The explicit key check avoids the KeyNotFoundException that the indexer would throw for
        // an unregistered helper.
        if (HelperClassTypes.ContainsKey(helperClass))
            HelperClassTypes[helperClass].HelperClassFileName = helperClassFileName;
    }

    /// <summary>
    /// Marks a helper as needed. Repeated calls are harmless, because the flag stays true and the
    /// requester set keeps one copy of each converter name.
    /// </summary>
    internal static void AddHelperClass(HelperClassEnum helperClass)
    {
        if (HelperClassTypes.ContainsKey(helperClass))
            HelperClassTypes[helperClass].AddThisHelperClassIfNotPresent();
    }

    /// <summary>
    /// Returns false for helpers that aren't registered and for registered helpers that haven't
    /// been requested since the flags were last cleared.
    /// </summary>
    internal static bool IsHelperClassAdded(HelperClassEnum helperClass)
    {
        return HelperClassTypes.ContainsKey(helperClass) && HelperClassTypes[helperClass].HelperClassAdded;
    }

    /// <summary>
    /// Unlike IsHelperClassAdded, this checks who asked. It is true only if the converter currently
    /// in ConverterContext.Current has requested the helper, even when other converters have also
    /// requested it.
    /// </summary>
    internal static bool IsHelperClassRequestedByCurrentConverter(HelperClassEnum helperClass)
    {
        return HelperClassTypes.ContainsKey(helperClass) && HelperClassTypes[helperClass].RequestingConverters.Contains(ConverterContext.Current.ConverterName);
    }

    // This function clears the HelperClassAdded field of every HelperClassType element.
    internal static void ClearAddedHelperClasses()
    {
        // Changing fields on the stored HelperClassType objects does not modify the dictionary
        // itself, so looping over Keys while doing it is allowed.
        foreach (var e in HelperClassTypes.Keys)
        {
            HelperClassTypes[e].HelperClassAdded = false;
            HelperClassTypes[e].RequestingConverters.Clear();
        }
    }

    /// <summary>
    /// Drops only the current converter's name from each requester set. The HelperClassAdded flags
    /// are left as they are, so a helper stays flagged even if its requester set becomes empty.
    /// </summary>
    internal static void RemoveCurrentConverterRequests()
    {
        foreach (var e in HelperClassTypes.Keys)
            HelperClassTypes[e].RequestingConverters.Remove(ConverterContext.Current.ConverterName);
    }

    // This function writes the helper class's header file contents and code file contents to strings and clears the HelperClassAdded fields.
    public static void WriteAddedHelperClasses(ref string output)
    {
        // Every registered key is visited, and only entries whose added flag is set contribute
        // text. If nothing is flagged, output is returned unchanged.
        foreach (var e in HelperClassTypes.Keys)
        {
            if (HelperClassTypes[e].HelperClassAdded)
            {
                // This assignment replaces any OutputText left from an earlier call, so each
                // helper starts with a fresh banner comment followed by a blank line before its
                // body is appended.
                HelperClassTypes[e].OutputText = "\r\n\r\n" + CommentSyntax.LineCommentPrefix + " Helper class added by " + AppCore.CurrentProductName + ":";

                if (e == HelperClassEnum.ExceptionHelper)
                    HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + ExceptionHelper.ExceptionHelperClassText;

                else if (e == HelperClassEnum.StringHelper)
                {
                    // If StringType matches none of the five options checked below, no body is
                    // appended and only the banner is written for this helper.
                    if (Options.CPlusOptions.StringType == StringTypeOption.StdWString)
                        HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.StringHelperClassTextForWideStringOption;
                    else if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
                        HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.StringHelperClassTextForNarrowStringOption;
                    else if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
                        HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.StringHelperClassTextForU8StringOption;
                    else if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
                        HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.StringHelperClassTextForU16StringOption;
                    else if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
                        HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.StringHelperClassTextForU32StringOption;
                }

                else if (e == HelperClassEnum.StringBuilderHelper)
                {
                    // Only smart pointer versions of the StringBuilder helper text exist. The raw
                    // pointer output in the else branch is derived from the same smart pointer
                    // text.
                    if (Options.CPlusOptions.UseSmartPointers)
                    {
                        if (Options.CPlusOptions.StringType == StringTypeOption.StdWString)
                            HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.StringBuilderHelperClassTextForWideStringOptionSmartPointerVersion;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
                            HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.StringBuilderHelperClassTextForNarrowStringOptionSmartPointerVersion;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
                            HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.StringBuilderHelperClassTextForU8StringOptionSmartPointerVersion;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
                            HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.StringBuilderHelperClassTextForU16StringOptionSmartPointerVersion;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
                            HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.StringBuilderHelperClassTextForU32StringOptionSmartPointerVersion;
                    }
                    else
                    {
                        // The text is chosen by string type exactly as in the smart pointer
                        // branch, then passed through ConvertToRawPointerVersion.
                        if (Options.CPlusOptions.StringType == StringTypeOption.StdWString)
                            HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperTextUtilities.ConvertToRawPointerVersion(HelperClasses.StringBuilderHelperClassTextForWideStringOptionSmartPointerVersion);
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
                            HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperTextUtilities.ConvertToRawPointerVersion(HelperClasses.StringBuilderHelperClassTextForNarrowStringOptionSmartPointerVersion);
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
                            HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperTextUtilities.ConvertToRawPointerVersion(HelperClasses.StringBuilderHelperClassTextForU8StringOptionSmartPointerVersion);
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
                            HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperTextUtilities.ConvertToRawPointerVersion(HelperClasses.StringBuilderHelperClassTextForU16StringOptionSmartPointerVersion);
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
                            HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperTextUtilities.ConvertToRawPointerVersion(HelperClasses.StringBuilderHelperClassTextForU32StringOptionSmartPointerVersion);
                    }
                }

                else if (e == HelperClassEnum.FileSystem)
                {
                    // The FileSystem helper, like StringHelper, has one text per string type
                    // option and ignores the smart pointer option.
                    if (Options.CPlusOptions.StringType == StringTypeOption.StdWString)
                        HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.FileSystemHelperClassTextForWideStringOption;
                    else if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
                        HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.FileSystemHelperClassTextForNarrowStringOption;
                    else if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
                        HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.FileSystemHelperClassTextForU8StringOption;
                    else if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
                        HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.FileSystemHelperClassTextForU16StringOption;
                    else if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
                        HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.FileSystemHelperClassTextForU32StringOption;
                }

                else if (e == HelperClassEnum.CloseableInterface)
                    HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClasses.CloseableInterfaceClassText;

                else if (e == HelperClassEnum.MainFunction)
                    HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperTextUtilities.MainFunctionText;

                else if (e == HelperClassEnum.Scanner)
                    HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + Scanner.SourceText;

                else if (e == HelperClassEnum.RectangularVectors)
                    HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + RectangularVectors.ClassText;

                else if (e == HelperClassEnum.MathTanHelper)
                    HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + MathTanHelper.SourceFileText;

                else
                    HelperClassTypes[e].OutputText = HelperClassTypes[e].OutputText + "\r\n\r\n" + HelperClassTypes[e].HelperClassText;

                // In the namespace case the banner and body are wrapped together, using the path
                // computed in the HelperClassType constructor.
                if (ConversionSettings.PutHelperClassesInNamespace)
                    HelperClassTypes[e].OutputText = HelperTextUtilities.WrapInNamespace(HelperClassTypes[e].OutputText, HelperClassTypes[e].ConvertedClassFilePath);

                // Helpers are appended in the order the dictionary enumerates its keys, and each
                // is preceded by its own banner.
                output = output + HelperClassTypes[e].OutputText;

                // Resetting the flag here is what makes the AddedHelperClasses property empty
                // afterwards, so any caller that needs per-file text must read the property before
                // this method runs.
                HelperClassTypes[e].HelperClassAdded = false;//clear so that the next translation
                HelperClassTypes[e].RequestingConverters.Clear();//clear so that the next translation
            }
        }
    }

    // This function returns a list of the helper classes that have been added as a result of a conversion.
    public static List<HelperClassType> AddedHelperClasses
    {
        // Reading this property overwrites each flagged entry's OutputText, and any text built
        // earlier by WriteAddedHelperClasses is lost.
        get
        {
            // A new list is built on each read, and it contains the shared HelperClassType objects
            // rather than copies.
            List<HelperClassType> c = [];

            foreach (var i in HelperClassTypes.Keys)
            {
                if (HelperClassTypes[i].HelperClassAdded)
                {
                    // The text is selected with the same rules as WriteAddedHelperClasses, but
                    // without the banner comment, because each helper becomes its own file.
                    if (i == HelperClassEnum.ExceptionHelper)
                        HelperClassTypes[i].OutputText = ExceptionHelper.ExceptionHelperClassText;

                    else if (i == HelperClassEnum.StringHelper)
                    {
                        // An unmatched string type leaves OutputText holding whatever it contained
                        // before, which is no longer reset here as it is in
                        // WriteAddedHelperClasses.
                        if (Options.CPlusOptions.StringType == StringTypeOption.StdWString)
                            HelperClassTypes[i].OutputText = HelperClasses.StringHelperClassTextForWideStringOption;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
                            HelperClassTypes[i].OutputText = HelperClasses.StringHelperClassTextForNarrowStringOption;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
                            HelperClassTypes[i].OutputText = HelperClasses.StringHelperClassTextForU8StringOption;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
                            HelperClassTypes[i].OutputText = HelperClasses.StringHelperClassTextForU16StringOption;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
                            HelperClassTypes[i].OutputText = HelperClasses.StringHelperClassTextForU32StringOption;
                    }

                    else if (i == HelperClassEnum.StringBuilderHelper)
                    {
                        // As in WriteAddedHelperClasses, the raw pointer variant is produced by
                        // converting the smart pointer text.
                        if (Options.CPlusOptions.UseSmartPointers)
                        {
                            if (Options.CPlusOptions.StringType == StringTypeOption.StdWString)
                                HelperClassTypes[i].OutputText = HelperClasses.StringBuilderHelperClassTextForWideStringOptionSmartPointerVersion;
                            else if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
                                HelperClassTypes[i].OutputText = HelperClasses.StringBuilderHelperClassTextForNarrowStringOptionSmartPointerVersion;
                            else if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
                                HelperClassTypes[i].OutputText = HelperClasses.StringBuilderHelperClassTextForU8StringOptionSmartPointerVersion;
                            else if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
                                HelperClassTypes[i].OutputText = HelperClasses.StringBuilderHelperClassTextForU16StringOptionSmartPointerVersion;
                            else if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
                                HelperClassTypes[i].OutputText = HelperClasses.StringBuilderHelperClassTextForU32StringOptionSmartPointerVersion;
                        }
                        else
                        {
                            // ConvertToRawPointerVersion runs on every read of this property,
                            // because the result is not cached between reads.
                            if (Options.CPlusOptions.StringType == StringTypeOption.StdWString)
                                HelperClassTypes[i].OutputText = HelperTextUtilities.ConvertToRawPointerVersion(HelperClasses.StringBuilderHelperClassTextForWideStringOptionSmartPointerVersion);
                            else if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
                                HelperClassTypes[i].OutputText = HelperTextUtilities.ConvertToRawPointerVersion(HelperClasses.StringBuilderHelperClassTextForNarrowStringOptionSmartPointerVersion);
                            else if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
                                HelperClassTypes[i].OutputText = HelperTextUtilities.ConvertToRawPointerVersion(HelperClasses.StringBuilderHelperClassTextForU8StringOptionSmartPointerVersion);
                            else if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
                                HelperClassTypes[i].OutputText = HelperTextUtilities.ConvertToRawPointerVersion(HelperClasses.StringBuilderHelperClassTextForU16StringOptionSmartPointerVersion);
                            else if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
                                HelperClassTypes[i].OutputText = HelperTextUtilities.ConvertToRawPointerVersion(HelperClasses.StringBuilderHelperClassTextForU32StringOptionSmartPointerVersion);
                        }
                    }

                    else if (i == HelperClassEnum.FileSystem)
                    {
                        // The text is chosen for the selected string type, matching the FileSystem
                        // branch of WriteAddedHelperClasses.
                        if (Options.CPlusOptions.StringType == StringTypeOption.StdWString)
                            HelperClassTypes[i].OutputText = HelperClasses.FileSystemHelperClassTextForWideStringOption;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
                            HelperClassTypes[i].OutputText = HelperClasses.FileSystemHelperClassTextForNarrowStringOption;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
                            HelperClassTypes[i].OutputText = HelperClasses.FileSystemHelperClassTextForU8StringOption;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
                            HelperClassTypes[i].OutputText = HelperClasses.FileSystemHelperClassTextForU16StringOption;
                        else if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
                            HelperClassTypes[i].OutputText = HelperClasses.FileSystemHelperClassTextForU32StringOption;
                    }

                    else if (i == HelperClassEnum.CloseableInterface)
                        HelperClassTypes[i].OutputText = HelperClasses.CloseableInterfaceClassText;

                    else if (i == HelperClassEnum.MainFunction)
                        HelperClassTypes[i].OutputText = HelperTextUtilities.MainFunctionText;

                    else if (i == HelperClassEnum.Scanner)
                        HelperClassTypes[i].OutputText = Scanner.SourceText;

                    else if (i == HelperClassEnum.RectangularVectors)
                        HelperClassTypes[i].OutputText = RectangularVectors.ClassText;

                    else if (i == HelperClassEnum.MathTanHelper)
                        HelperClassTypes[i].OutputText = MathTanHelper.SourceFileText;

                    else
                        HelperClassTypes[i].OutputText = HelperClassTypes[i].HelperClassText;

                    if (ConversionSettings.PutHelperClassesInNamespace)
                        HelperClassTypes[i].OutputText = HelperTextUtilities.WrapInNamespace(HelperClassTypes[i].OutputText, HelperClassTypes[i].ConvertedClassFilePath);
                    else if (Options.CPlusOptions.UsePragmaOnce)
                        HelperClassTypes[i].OutputText = "#pragma once\r\n\r\n" + HelperClassTypes[i].OutputText;
                    else
                        HelperClassTypes[i].OutputText = IncludeGuards.AddIncludeGuards(HelperClassTypes[i].OutputText, HelperClassTypes[i].HelperClassFileName);//Add ifndef statements

                    // In order to output newly added helper classes the HelperClassTypes[i].HelperClassAdded is cleared at
                    // the end of WriteAddedHelperClasses().  This allows them to be found and written after the
                    // conversion is complete.
                    if (!StringUtilities.EndsWith(HelperClassTypes[i].OutputText, "\r\n"))
                    {
                        // The check for an existing "\r\n" means each helper file ends with
                        // exactly one added line break and never gets a doubled trailing newline.
                        HelperClassTypes[i].OutputText += "\r\n";
                    }

                    // Entries are added in the dictionary's key order, and the flags stay set, so
                    // reading the property again returns the same helpers.
                    c.Add(HelperClassTypes[i]);
                }
            }
            return c;
        }
    }
    internal static bool AnyHelperClassAdded
    {
        get
        {
            // Returns as soon as the first flagged entry is found. With an empty registry, or none
            // flagged, the result is false.
            foreach (var e in HelperClassTypes.Keys)
            {
                if (HelperClassTypes[e].HelperClassAdded)
                    return true;
            }
            return false;
        }
    }

    // this class is like a tuple, that holds data about helper classes
    public sealed class HelperClassType
    {
        /// <summary>
        /// Stored by the constructor only. None of the shown methods read it back.
        /// </summary>
        private readonly string? HelperClassName;
        /// <summary>
        /// This field stays writable so that SetHelperClassFileName can change it, and when the
        /// namespace setting is on the constructor also swaps its extension.
        /// </summary>
        public string HelperClassFileName;
        /// <summary>
        /// This path is null unless PutHelperClassesInNamespace was on when the entry was
        /// constructed. It is passed to WrapInNamespace only when that setting is on at write time.
        /// </summary>
        public string? ConvertedClassFilePath { get; }
        public string HelperClassText { get; }
        /// <summary>
        /// This is rebuilt by WriteAddedHelperClasses or by AddedHelperClasses, whichever ran last,
        /// so its contents depend on which of them was called most recently.
        /// </summary>
        public string OutputText = "";
        /// <summary>
        /// Because this is a HashSet, a converter that requests the same helper many times is
        /// recorded only once.
        /// </summary>
        public HashSet<string> RequestingConverters { get; } = [];
        /// <summary>
        /// Set by AddThisHelperClassIfNotPresent and cleared by ClearAddedHelperClasses or
        /// WriteAddedHelperClasses.
        /// </summary>
        public bool HelperClassAdded;

        public HelperClassType(string? helperClassName, string helperClassFileName, string helperClassText)
        {
            HelperClassName = helperClassName;
            HelperClassFileName = helperClassFileName;
            HelperClassText = helperClassText;

            // The namespace setting is read once, here at construction. Changing it later has no
            // effect on existing entries until Initialize rebuilds them.
            if (ConversionSettings.PutHelperClassesInNamespace)
            {
                // The path is computed from the file name before its extension is swapped, so it
                // is based on the .h name passed to the constructor.
                ConvertedClassFilePath = ProjectPaths.GetNewConvertedClassFilePath(HelperClassFileName);
                // String.Replace changes every occurrence of ".h". For example, StringHelper.h
                // becomes StringHelper.hpp when HeaderFileExtension is ".hpp".
                HelperClassFileName = HelperClassFileName.Replace(".h", Options.CPlusOptions.HeaderFileExtension);
            }
        }

        /// <summary>
        /// Needs ConverterContext.Current to be set, because the current converter's name is
        /// recorded along with the flag.
        /// </summary>
        public void AddThisHelperClassIfNotPresent()
        {
            HelperClassAdded = true;
            RequestingConverters.Add(ConverterContext.Current.ConverterName);
        }
    }

    // Type.cs requests helper classes as HelperUsage.Add.
    internal static void Add(HelperClassEnum helperClass) => AddHelperClass(helperClass);

    // ConversionLifecycle asks whether a helper class is requested as HelperClassUsage.IsRequired.
    internal static bool IsRequired(HelperClassEnum helperClass) => IsHelperClassAdded(helperClass);
}
