/*
 * Exposes conversion settings as static properties that read and write DorbevoOptions under one
 * private string key each. Each of the five bool flags passes true as its default, and each of the
 * four tag settings passes an empty string. IgnoreImports holds a semicolon-separated list that
 * its setter normalizes and IsIgnoredImport searches. The two tag handlers take one line of a
 * shared List<string> per call and mark consumed lines with the string "ignore".
 * HandleConvertAndUncommentTags edits lines in place and carries its state in the caller's
 * insideTag and insertIndex, so the caller must pass the same variables for consecutive lines;
 * HandleUncommentWithoutConversionTags reads ahead by itself and writes to a StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using static System.Math;

using LorriVik;

namespace Options
{
    public static class ConversionOptions
    {
        private const string UsePrimitivesForGenericTypeArgsKey = "use_primitives_for_generic_type_args";
        /// <summary>
        /// Getter and setter share the key constant above; the four import flags below repeat this
        /// pattern with true as the default.
        /// </summary>
        public static bool UsePrimitivesForGenericTypeArgs
        {
            get
            {
                return DorbevoOptions.GetOption(UsePrimitivesForGenericTypeArgsKey, true);
            }
            set
            {
                DorbevoOptions.SetOption(UsePrimitivesForGenericTypeArgsKey, value);
            }
        }

        private const string AssumeJavaUtilImportKey = "assume_java.util_import_for_snippets";
        public static bool AssumeJavaUtilImportForSnippets
        {
            get
            {
                return DorbevoOptions.GetOption(AssumeJavaUtilImportKey, true);
            }
            set
            {
                DorbevoOptions.SetOption(AssumeJavaUtilImportKey, value);
            }
        }

        private const string AssumeJavaUtilConcurrentImportKey = "assume_java.util.concurrent_import_for_snippets";
        public static bool AssumeJavaUtilConcurrentImportForSnippets
        {
            get
            {
                return DorbevoOptions.GetOption(AssumeJavaUtilConcurrentImportKey, true);
            }
            set
            {
                DorbevoOptions.SetOption(AssumeJavaUtilConcurrentImportKey, value);
            }
        }

        private const string AssumeJavaUtilFunctionImportKey = "assume_java.util.function_import_for_snippets";
        public static bool AssumeJavaUtilFunctionImportForSnippets
        {
            get
            {
                return DorbevoOptions.GetOption(AssumeJavaUtilFunctionImportKey, true);
            }
            set
            {
                DorbevoOptions.SetOption(AssumeJavaUtilFunctionImportKey, value);
            }
        }

        private const string AssumeJavaUtilStreamImportKey = "assume_java.util.stream_import_for_snippets";
        public static bool AssumeJavaUtilStreamImportForSnippets
        {
            get
            {
                return DorbevoOptions.GetOption(AssumeJavaUtilStreamImportKey, true);
            }
            set
            {
                DorbevoOptions.SetOption(AssumeJavaUtilStreamImportKey, value);
            }
        }

        private const string DeleteCodeTagKey = "delete_code_tag";
        public static string DeleteCodeTag
        {
            get
            {
                return DorbevoOptions.GetOption(DeleteCodeTagKey, "");
            }
            set
            {
                DorbevoOptions.SetOption(DeleteCodeTagKey, value);
            }
        }

        private const string CommentCodeTagKey = "comment_code_tag";
        public static string CommentCodeTag
        {
            get
            {
                return DorbevoOptions.GetOption(CommentCodeTagKey, "");
            }
            set
            {
                DorbevoOptions.SetOption(CommentCodeTagKey, value);
            }
        }

        private const string ConvertAndUncommentTagKey = "convert_and_uncomment_code_in_comments";
        public static string ConvertAndUncommentCodeInCommentsTag
        {
            get
            {
                return DorbevoOptions.GetOption(ConvertAndUncommentTagKey, "");
            }
            set
            {
                DorbevoOptions.SetOption(ConvertAndUncommentTagKey, value);
            }
        }

        private const string UncommentWithoutConversionTagKey = "uncomment_code_in_comments_without_conversion";
        public static string UncommentCodeInCommentsWithoutConversionTag
        {
            get
            {
                return DorbevoOptions.GetOption(UncommentWithoutConversionTagKey, "");
            }
            set
            {
                DorbevoOptions.SetOption(UncommentWithoutConversionTagKey, value);
            }
        }

        /// <summary>
        /// The default uses the same semicolon form the setter produces. Both entries are needed
        /// because IsIgnoredImport searches for each entry plus a dot, and "javax." does not
        /// contain "java.".
        /// </summary>
        private const string DefaultIgnoreImports = "java;javax";
        private const string IgnoreImportsKey = "ignore_imports";
        public static string IgnoreImports
        {
            get
            {
                return DorbevoOptions.GetOption(IgnoreImportsKey, DefaultIgnoreImports);
            }
            set
            {
                // The setter trims entries, drops blank ones and rebuilds the separators. For
                // example, " java ; ;javax;" splits into " java ", " ", "javax" and "", builds
                // "java;javax;" and ends as "java;javax". value must not be null, since its Length
                // is read first.
                var newValue = "";
                if (value.Length > 0)
                {
                    var values = value.Split(';');

                    // trim namespaces
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = values[i].Trim();

                        if (values[i].Length == 0)
                            continue;

                        newValue += values[i];
                        // A separator follows every nonblank entry not in the last position, so a
                        // blank entry after it leaves a trailing semicolon that the TrimEnd below
                        // removes.
                        if (i < values.Length - 1)
                            newValue += ";";
                    }

                    newValue = newValue.TrimEnd(';');
                }

                DorbevoOptions.SetOption(IgnoreImportsKey, newValue);
            }
        }

        /// <summary>
        /// Returns true as soon as IndexOfWord reports a position for any entry with a dot
        /// appended; for the default list the searched terms are "java." and "javax.". Nothing is
        /// searched when the list is empty, and IgnoreImports is read once for the length check and
        /// again for the split.
        /// </summary>
        public static bool IsIgnoredImport(string importName)
        {
            if (IgnoreImports.Length > 0)
            {
                foreach (var ignoreImport in IgnoreImports.Split(';'))
                {
                    if (StringHelper.IndexOfWord(importName, ignoreImport + ".", 0, true) > -1)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handles one line of a convert-and-uncomment region and returns right after each
        /// structural change. insertIndex is raised before every insert so successive inserted
        /// lines land in order. The line parameter is a copy, so the only results are edits to
        /// lines and the two ref values; nothing happens while the tag setting is empty.
        /// </summary>
        public static void HandleConvertAndUncommentTags(string line, List<string> lines, int lineIndex, ref int insertIndex,
            ref bool insideTag)
        {
            if (ConvertAndUncommentCodeInCommentsTag.Length > 0)
            {
                var tag = "<" + ConvertAndUncommentCodeInCommentsTag + ">";
                var tagIndex = StringHelper.IndexOfCode(line, tag, 0, true);
                if (tagIndex > -1)
                {
                    var commentIndex = StringExtensions.IndexOfOrdinal(line, CommentHelper.CommentHeaderStart);
                    // Only an opening tag directly after the comment start opens a region; a tag
                    // elsewhere on the line leaves insideTag unchanged.
                    if (StringHelper.StartsWithAt(line, commentIndex + CommentHelper.CommentHeaderStart.Length, tag, true, true))
                    {
                        insideTag = true;

                        var afterTagIndex = tagIndex + tag.Length;
                        // Text after the opening tag is kept as a new comment line at insertIndex
                        // + 1, and the tag line itself becomes "ignore".
                        if (afterTagIndex < line.Length && line.Substring(afterTagIndex).Trim().Length > 0)
                        {
                            insertIndex = insertIndex + 1;
                            lines.Insert(insertIndex, CommentHelper.CommentHeaderStart + line.Substring(afterTagIndex));
                        }

                        lines[lineIndex] = "ignore";
                        return;
                    }
                }

                // Inside a region a line either ends it, is split at a closing tag, or is
                // uncommented; a line holding an opening tag elsewhere is left as it is.
                if (insideTag)
                {
                    var closingTag = "</" + ConvertAndUncommentCodeInCommentsTag + ">";
                    var closingTagIndex =
                        StringHelper.IndexOfCode(line, closingTag, 0, true);
                    if (closingTagIndex > -1)
                    {
                        var commentIndex = StringExtensions.IndexOfOrdinal(line, CommentHelper.CommentHeaderStart);
                        if (StringHelper.StartsWithAt(line, commentIndex + CommentHelper.CommentHeaderStart.Length, closingTag, true, true))
                        {
                            insideTag = false;
                            lines[lineIndex] = "ignore";
                            return;
                        }

                        // A closing tag later in the line splits it. The tag and what follows go
                        // to a new line made of the original indentation, the comment start and
                        // the tag, the shape the check above treats as an end, and insideTag stays
                        // true until such a line is handled. The current line keeps only the text
                        // between the comment start and the tag, without its indentation.
                        insertIndex = insertIndex + 1;
                        lines.Insert(insertIndex,
                            StringHelper.GetLeadingWhitespace(line) + CommentHelper.CommentHeaderStart + line.Substring(closingTagIndex));

                        line = line.Substring(0, closingTagIndex).TrimEnd();
                        line = line.Substring(commentIndex + CommentHelper.CommentHeaderStart.Length);
                        lines[lineIndex] = line;

                        return;
                    }
                    else if (tagIndex == -1)
                    {
                        // open comment tag but no closing tag, so uncomment all of the following code

                        var commentIndex = StringExtensions.IndexOfOrdinal(line, CommentHelper.CommentHeaderStart);
                        // Leading whitespace is kept while the comment start and anything before
                        // it are removed, so an indented commented line comes out indented as
                        // code.
                        line = StringHelper.GetLeadingWhitespace(line) + line.Substring(commentIndex + CommentHelper.CommentHeaderStart.Length);
                        lines[lineIndex] = line;
                    }
                }
            }
        }

        /// <summary>
        /// handled becomes true only when the opening tag is found anywhere in the line, not only
        /// after a comment start, even if nothing is then written. Every piece written to output is
        /// preceded by "\r\n", so each piece starts a new line.
        /// </summary>
        public static void HandleUncommentWithoutConversionTags(string line, StringBuilder output,
            List<string> lines, int lineIndex, out bool handled)
        {
            handled = false;

            if (UncommentCodeInCommentsWithoutConversionTag.Length > 0)
            {
                var tag = "<" + UncommentCodeInCommentsWithoutConversionTag + ">";
                var tagIndex = StringHelper.IndexOfCode(line, tag, 0, true);
                if (tagIndex > -1)
                {
                    var afterTagIndex = tagIndex + tag.Length;
                    // Text after the tag is joined to the part of the line before the multi-line
                    // comment start, so the indentation is kept and the tag is dropped.
                    if (afterTagIndex < line.Length && line.Substring(afterTagIndex).Trim().Length > 0)
                    {
                        var firstSlashesIndex = StringExtensions.IndexOfOrdinal(line,
                            CommentHelper.MultiLineCommentStart);
                        output.Append("\r\n" + line.Substring(0, firstSlashesIndex) +
                                             line.Substring(afterTagIndex));
                    }

                    // Reads ahead line by line. A line starting at column 0 with the multi-line
                    // comment start is uncommented through StringHelper.UncommentLine and cut at
                    // the closing tag, and any other line adds only a line break. Every line read
                    // becomes "ignore", and the loop stops only after the closing tag line, so
                    // with no closing tag all remaining lines are consumed.
                    for (var i = lineIndex + 1; i < lines.Count; i++)
                    {
                        var nextString = lines[i];
                        if (StringHelper.StartsWithAt(nextString, 0, CommentHelper.MultiLineCommentStart, true, true))
                        {
                            // uncomment code without conversion

                            nextString = StringHelper.UncommentLine(nextString);

                            var closingTag = "</" + UncommentCodeInCommentsWithoutConversionTag + ">";
                            var closingTagIndex =
                                StringHelper.IndexOfCode(nextString, closingTag, 0, true);
                            if (closingTagIndex > -1)
                                nextString = nextString.Substring(0, closingTagIndex);

                            var firstSlashesIndex =
                                StringExtensions.IndexOfOrdinal(nextString, CommentHelper.MultiLineCommentStart);
                            // On the closing tag line, text is written only if something other
                            // than whitespace follows the comment start once the tag is cut off,
                            // so a line holding just the tag adds nothing.
                            if (closingTagIndex > -1)
                            {
                                if (firstSlashesIndex + CommentHelper.MultiLineCommentStart.Length < nextString.Length &&
                                    nextString.Substring(firstSlashesIndex + CommentHelper.MultiLineCommentStart.Length).Trim().Length > 0)
                                {
                                    output.Append("\r\n" + nextString.Substring(0, firstSlashesIndex) +
                                                         nextString.Substring(firstSlashesIndex + CommentHelper.MultiLineCommentStart.Length));
                                }
                            }
                            else
                            {
                                output.Append("\r\n" + nextString.Substring(0, firstSlashesIndex) +
                                                     nextString.Substring(firstSlashesIndex + CommentHelper.MultiLineCommentStart.Length));
                            }

                            lines[i] = "ignore";

                            if (closingTagIndex > -1)
                                break;
                        }
                        else
                        {
                            output.Append("\r\n");
                            lines[i] = "ignore";
                        }
                    }

                    handled = true;
                }
            }
        }
    }
}
