namespace JavaToCPlusLogic;

internal static class KeywordReplacements
{
    /// <summary>
    /// The cleanup pass marks Java identifiers that are C++ keywords with '@' ("@delete"). Each
    /// such identifier outside literals gets its C++ name from VisitorIdentifierName
    /// ("delete_Keyword" with the default settings); other '@' words, such as annotations, stay.
    /// </summary>
    public static void AvoidJavaKeywordsAsIdentifiers(ref string line)
    {
        if (line.IndexOf('@') == -1)
            return;

        var result = new System.Text.StringBuilder(line.Length);
        char quote = '\0';
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quote != '\0')
            {
                if (c == '\\' && i + 1 < line.Length)
                {
                    result.Append(c);
                    c = line[++i];
                }
                else if (c == quote)
                    quote = '\0';
            }
            else if (c == '"' || c == '\'')
                quote = c;
            else if (c == '@' && (i == 0 || !char.IsLetterOrDigit(line[i - 1]) && line[i - 1] != '_'))
            {
                int end = i + 1;
                while (end < line.Length && (char.IsLetterOrDigit(line[end]) || line[end] == '_'))
                    end++;

                string word = line.Substring(i + 1, end - i - 1);
                if (Keywords.IsCppKeyword(word) && !Keywords.IsKeyword(word))
                {
                    result.Append(Options.VisitorIdentifierName.IdentifierFromReservedKeyword("@" + word));
                    i = end - 1;
                    continue;
                }
            }

            result.Append(c);
        }

        line = result.ToString();
    }
}
