namespace JavaToCPlusLogic;

internal static class TemplateSpacing
{
    /// <summary>
    /// Closes nested template argument lists without the space older C++ needed: "vector&lt;vector&lt;int&gt; &gt;"
    /// becomes "vector&lt;vector&lt;int&gt;&gt;". Text in string and character literals is left alone.
    /// </summary>
    public static void Normalize(ref string text)
    {
        var result = new System.Text.StringBuilder(text.Length);
        char quote = '\0';
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quote != '\0')
            {
                if (c == '\\' && i + 1 < text.Length)
                {
                    result.Append(c);
                    c = text[++i];
                }
                else if (c == quote)
                    quote = '\0';
            }
            else if (c == '"' || c == '\'')
                quote = c;
            else if (c == ' ' && result.Length > 0 && result[result.Length - 1] == '>')
            {
                int next = i;
                while (next < text.Length && text[next] == ' ')
                    next++;
                if (next < text.Length && text[next] == '>')
                {
                    i = next - 1;
                    continue;
                }
            }

            result.Append(c);
        }

        text = result.ToString();
    }
}
