/*
 * Rewrites Java iterator loops over a list of source lines into C++ iterator loops.
 * ConvertIteratorWhileLoop and ConvertIteratorForLoop each look at a loop header and look up the
 * iterator variable in ConversionSymbolTable. They give up unless that variable is an iterator
 * with usable type information. Each one rewrites a hasNext() condition into a comparison with the
 * source's end(). It then finds the loop body, either a braced block or the single next
 * non-comment line, and passes that line range to ConvertIteratorReferences. The header comes back
 * through the ref line, while body lines are edited in place in the shared list.
 */
using LorriVik;
using JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

internal static class IteratorLoopConverter
{
/// <summary>
/// Handles headers such as "while (it.hasNext())" or "while (list1.hasMoreElements())", but the
/// header rewrite below only matches the hasNext() form.
/// </summary>
public static void ConvertIteratorWhileLoop(ref string line, System.Collections.Generic.List<string> lines, int lineIndex)
    {
    //performs only for regular loops, not enhanced for loops

    int hasNextIndex = StringHelper.IndexOfCode(line, ".hasNext(", 0, true);
    if (hasNextIndex == -1)
      hasNextIndex = StringHelper.IndexOfCode(line, ".hasMoreElements(", 0, true); //example: while (list1.hasMoreElements())

    if (hasNextIndex == -1)
      return;

    // The iterator name is read backwards starting from the character just before the dot that
    // precedes hasNext or hasMoreElements.
    string iteratorName = IdentifierHelper.GetQualifiedIdentifierBackwards(line, hasNextIndex - 1);
    if (iteratorName.Length == 0)
      return;

    //determine if iterator type
    var typeInfo = ConversionSymbolTable.Instance.FindVariable(iteratorName);

    // A name that is not in the symbol table, or is not marked as an iterator, leaves the line and
    // its body untouched.
    if (typeInfo == null || !typeInfo.Type.IsIterator)
      return;

    var iteratorType = typeInfo.Type.ConvertedType;
    var typeArguments = typeInfo.Type.TypeArguments;
    if (StringExtensions.EndsWithOrdinal(iteratorType, "::const_iterator") || (typeArguments.StartsWith('<') && typeArguments.EndsWith('>')))
    {
      // The end() comparison needs the collection the iterator came from, so without a recorded
      // source nothing is changed.
      if (typeInfo.Type.IteratorSource.Length == 0)
        return;

      bool blockFound = false;
      int blockStart = -1;
      int blockEnd = -1;

      if (CodeBlockHelper.HasBlock(line, lines, lineIndex))
      {
        int openBraceIndex;
        if (CodeBlockHelper.FindInBlock(lines, "{", lineIndex + 1, true, false, out openBraceIndex, "", false))
        {
          // The body range stops one line before the index FindBlockEnd returns. A return of -1 or
          // 0 gives a negative blockEnd, which fails the check below.
          blockEnd = CodeBlockHelper.FindBlockEnd(lines, openBraceIndex) - 1;
          if (blockEnd > -1)
          {
            blockFound = true;
            blockStart = openBraceIndex + 1;
          }
        }
      }
      else
      {
        // For a body without braces, the body is just the next non-comment line, so the start and
        // end are the same line.
        blockStart = ExpressionHelper.NextNonCommentLine(lines, lineIndex + 1);
        blockEnd = blockStart;
        blockFound = true;
      }

      if (blockFound)
      {
        // For example, "while (it.hasNext())" with source "list" becomes "while (it !=
        // list.end())".
        line = StringHelper.ReplaceWord(line, iteratorName + ".hasNext()", iteratorName + " != " + typeInfo.Type.IteratorSource + ".end()", true, true); //handles iterators assigned to variable

        ConvertIteratorReferences(lines, blockStart, blockEnd, iteratorName, true, typeInfo, false);
      }
    }
  }

  /// <summary>
  /// Needs a header with exactly three top-level ';' parts. The condition must end in ".hasNext()",
  /// or in ".end()" when isBeginEndLoop is set.
  /// </summary>
  public static void ConvertIteratorForLoop(ref string line, System.Collections.Generic.List<string> lines, int lineIndex, bool isBeginEndLoop)
    {
    //performs only for regular format for loops, not enhanced for loops

    int idx = line.IndexOf('(');
    string header = BracketHelper.GetBracketContents(line, idx);
    if (header.Length == 0)
      return;

    var split = StringHelper.SplitTopLevel(header, ';', false);
    if (split.Count != 3)
      return;

    if (StringHelper.EndsWithAt(split[1], split[1].Length - 1, ".hasNext()", true, true) || (isBeginEndLoop && StringHelper.EndsWithAt(split[1], split[1].Length - 1, ".end()", true, true)))
    {
      // The iterator is taken as the first identifier of the condition, so "it != v.end()" gives
      // "it".
      string iteratorName = IdentifierHelper.GetIdentifierForwards(split[1].Trim(), 0);
      if (iteratorName.Length == 0)
        return;

      //determine if iterator type
      var typeInfo = ConversionSymbolTable.Instance.FindVariable(iteratorName);

      if (typeInfo == null || !typeInfo.Type.IsIterator)
        return;

      var iteratorType = typeInfo.Type.ConvertedType;
      var typeArguments = typeInfo.Type.TypeArguments;

      bool isStringIterator = false;
      // For a converted type like "std::map<K, V>::const_iterator", the template arguments run
      // from the first '<' to the last '>', giving "<K, V>".
      if (StringExtensions.EndsWithOrdinal(iteratorType, ">::const_iterator"))
      {
        int template1index = iteratorType.IndexOf('<');
        int template1Lastindex = iteratorType.LastIndexOf('>');
        typeArguments = iteratorType.Substring(template1index, 1 + template1Lastindex - template1index);
      }
      else if (typeArguments.StartsWith('<'))
      {
        // Trims the stored type arguments to the first complete bracketed list. An unmatched '<'
        // aborts the conversion.
        int template2Lastindex = BracketHelper.FindClosingAngleBracket(typeArguments, 0);
        if (template2Lastindex == -1)
          return;
        typeArguments = typeArguments.Substring(0, template2Lastindex + 1);
      }
      else if (iteratorType == "std::wstring::const_iterator")
        isStringIterator = true;

      if (isStringIterator || typeArguments.Length == 0 || (typeArguments.StartsWith('<') && typeArguments.EndsWith('>')))
      {
        bool blockFound = false;
        int blockStart = -1;
        int blockEnd = -1;
        if (CodeBlockHelper.HasBlock(line, lines, lineIndex))
        {
          int openBraceIndex;
          if (CodeBlockHelper.FindInBlock(lines, "{", lineIndex + 1, true, false, out openBraceIndex, "", false))
          {
            blockEnd = CodeBlockHelper.FindBlockEnd(lines, openBraceIndex) - 1;
            if (blockEnd > -1)
            {
              blockFound = true;
              blockStart = openBraceIndex + 1;
            }
          }
        }
        else
        {
          blockStart = ExpressionHelper.NextNonCommentLine(lines, lineIndex + 1);
          blockEnd = blockStart;

          blockFound = true;
        }

        if (blockFound)
        {
          //convert a hasNext() condition to a comparison with end()
          bool wasConvertedToWhile = false;
          // Only a condition that is exactly "name.hasNext()" after removing spaces is rewritten.
          // An ".end()" condition keeps its header as it is.
          if (StringExtensions.RemoveSpaces(split[1]) == iteratorName + ".hasNext()")
          {
            string afterIteratorName = "";

            if (typeInfo.Type.IteratorSource.Length == 0)
            {
              //must get how it's obtained, look in Begin part of for loop
              //for (this.Port.begin(); this.Port.hasNext();
              int index = StringHelper.IndexOfWord(line, iteratorName, 0, true);
              if (index == -1)
                return;
              int start = index + iteratorName.Length;
              HardCodedSolutions.IsIteratorAssignment(line, iteratorName, ref afterIteratorName, start);
              if (afterIteratorName.Length == 0)
                return;
            }
            else
              afterIteratorName = typeInfo.Type.IteratorSource;

            // For example, "for (; it.hasNext(); )" with source "list" gets "it != list.end()" as
            // its condition and "++it" as its increment.
            split[1] = iteratorName + " != " + afterIteratorName + ".end()"; //convert to use with end()
            split[2] = "++" + iteratorName;

            wasConvertedToWhile = true;
          }

          if (wasConvertedToWhile)
          {
            // Rebuilds the header from the trimmed parts, which also normalizes the spacing around
            // the semicolons.
            line = StringHelper.GetLeadingWhitespace(line) + "for (" + split[0].Trim() + "; " + split[1].Trim() + "; " + split[2].Trim() + ")";

            //convert to while loop if first and third part are empty
            idx = line.IndexOf('(');
            header = BracketHelper.GetBracketContents(line, idx);
            split = StringHelper.SplitTopLevel(header, ';', false);
            if (string.IsNullOrWhiteSpace(split[0]) && split[2].Length == 0)
              line = StringHelper.GetLeadingWhitespace(line) + "while (" + split[1].Trim() + ")";
          }

          // The body is converted whether or not the header was rewritten, so ".end()" loops still
          // get their accessors fixed.
          ConvertIteratorReferences(lines, blockStart, blockEnd, iteratorName, true, typeInfo, isBeginEndLoop);
        }
      }
    }
  }

  /// <summary>
  /// Edits lines startLine through endLine inclusive, in place. Each line has its trailing comment
  /// split off first and put back afterwards.
  /// </summary>
  private static void ConvertIteratorReferences(System.Collections.Generic.List<string> lines, int startLine, int endLine, string iteratorName, bool convertAccessors, Local_ typeInfo, bool isBeginEndLoop)
    {
    for (int i = startLine; i <= endLine; i++)
      {
      // Lines that start with the multi-line comment marker are skipped entirely.
      if (!StringHelper.StartsWithAt(lines[i], 0, CommentHelper.MultiLineCommentStart, true, true)) //ignore line if markup
        {
        string code = lines[i];
        string trailingMarkup;
        CommentHelper.Remove(ref code, out trailingMarkup);

        if (convertAccessors)
        {
          // The getKey()/getValue() chains must be replaced before the bare next() forms.
          // Otherwise "it.next().getKey()" would first become "*it.getKey()" and no longer match;
          // in this order it becomes "it=>first".
          code = StringHelper.ReplaceWord(code, iteratorName + ".next().getKey()", iteratorName + "=>first", true, true);
          code = StringHelper.ReplaceWord(code, iteratorName + ".nextElement().getKey()", iteratorName + "=>first", true, true);
          code = StringHelper.ReplaceWord(code, iteratorName + ".next().getValue()", iteratorName + "=>second", true, true);
          code = StringHelper.ReplaceWord(code, iteratorName + ".nextElement().getValue()", iteratorName + "=>second", true, true);

          code = StringHelper.ReplaceWord(code, iteratorName + ".next()", "*" + iteratorName, true, true);
          code = StringHelper.ReplaceWord(code, iteratorName + ".nextElement()", "*" + iteratorName, true, true);

          bool isDictionaryIterator = false;
          if (typeInfo.Type.TypeKind == CollectionTypeKind.DictionaryType)
          {
            isDictionaryIterator = true;
            code = StringHelper.ReplaceWord(code, iteratorName + ".getKey()", iteratorName + "=>first", true, true);
            code = StringHelper.ReplaceWord(code, iteratorName + ".getValue()", iteratorName + "=>second", true, true);
          }
          else if (typeInfo.Type.TypeKind == CollectionTypeKind.DictionaryKeyCollectionType)
          {
            isDictionaryIterator = true;
            // For a key collection iterator, "=>first" is appended to every whole-word occurrence
            // of the iterator name left on the line.
            code = StringHelper.ReplaceWord(code, iteratorName, iteratorName + "=>first", true, true);
          }
          else if (typeInfo.Type.TypeKind == CollectionTypeKind.DictionaryValueCollectionType)
          {
            isDictionaryIterator = true;
            code = StringHelper.ReplaceWord(code, iteratorName, iteratorName + "=>second", true, true);
          }

          // Pointer dereferences are added only for plain collection iterators in loops that are
          // not begin/end loops.
          if (!isDictionaryIterator && !isBeginEndLoop)
          {
            //for iterator, not loop iterator
            int startIndex = -1;
            // Each pass searches from one past the previous hit. startIndex is shifted after each
            // insertion so the search resumes past the text just added.
            while ((startIndex = StringHelper.IndexOfWord(code, iteratorName, startIndex + 1, true)) > -1)
            {
              // Returning here skips the write-back, so the current line keeps its original text.
              if (AppCore.CancellationRequested)
                return;
              if (startIndex > 0 && code[startIndex - 1] == '*') //already converted to pointer
                continue;

              bool needsDereference = false;
              bool isMemberAccess = false;
              int afterIteratorNameIndex = startIndex + iteratorName.Length;
              if (afterIteratorNameIndex < code.Length)
              {
                // The next non-space character after the name decides first. A '.' means member
                // access, while '-', ':', '(' or '[' need a plain dereference.
                var afterChar = StringHelper.NextNonSpaceChar(code, afterIteratorNameIndex);
                switch (afterChar)
                {
                  case '.':
                    needsDereference = true;
                    isMemberAccess = true;
                    break;
                  case '-':
                  case ':':
                  case '(':
                  case '[':
                    needsDereference = true;
                    break;
                }
              }
              if (startIndex > 0 && !needsDereference)
              {
                // If the following character did not settle it, a preceding operator, bracket or
                // comma marks the name as a value use that needs '*'.
                var beforeChar = StringHelper.PreviousNonSpaceChar(code, startIndex - 1);
                switch (beforeChar)
                {
                  case '=':
                  case '(':
                  case '[':
                  case ',':
                  case '+':
                  case '-':
                  case '*':
                  case '\\':
                  case '<':
                  case '>':
                    needsDereference = true;
                    break;
                }
              }
              if (needsDereference)
              {
                // Member access is wrapped: "it.size" has its dot removed, ")=>" inserted and "(*"
                // added in front, giving "(*it)=>size". The indexes then move by 2 to follow the
                // name.
                if (isMemberAccess && code[afterIteratorNameIndex] == '.')
                {
                  code = code.Remove(afterIteratorNameIndex, 1);
                  code = code.Insert(afterIteratorNameIndex, ")=>");
                  code = code.Insert(startIndex, "(*");
                  startIndex += 2;
                  afterIteratorNameIndex += 2;
                }
                else
                {
                  // A plain value use gets a '*' prefix, as in "x = it" becoming "x = *it".
                  code = code.Insert(startIndex, "*");
                  startIndex++;
                  afterIteratorNameIndex++;
                }
              }
            }
          }

          // In begin/end loops, "=>first" and "=>second" are turned back into ".first" and
          // ".second", with no '*' added.
          if (isBeginEndLoop) //not loop iterator
          {
            //these need these but don't need the * (changing iterator reference), this is used for the begin() function where no iterator prefix is used
            code = StringHelper.ReplaceWord(code, iteratorName + "=>first", iteratorName + ".first", true, true);
            code = StringHelper.ReplaceWord(code, iteratorName + "=>second", iteratorName + ".second", true, true);
          }
        }

        // The removed trailing comment is put back after the code unless the code is exactly
        // "ignore".
        if (trailingMarkup.Length > 0 && code != "ignore")
            code = code + " " + CommentHelper.MultiLineCommentStart + trailingMarkup;

        lines[i] = code;
        }
      }
    }
  }
