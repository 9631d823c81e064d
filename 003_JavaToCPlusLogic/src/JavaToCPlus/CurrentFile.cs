using JavaToCPlusLogic;
using JavaToCPlusTranslator;

namespace JavaToCPlus
{
    /// <summary>
    /// The file being converted, as CodeMap sees it: its header and the type names it declares.
    /// </summary>
    internal sealed class CurrentFile
    {
        public static CurrentFile Instance { get; } = new CurrentFile();

        /// <summary>
        /// The header written for the file the running pass converts: its name without folder and
        /// extension plus the configured header extension. "" before any file.
        /// </summary>
        public string HeaderFileName
        {
            get
            {
                string fileName = ConversionContext.Current.FileName;
                if (fileName.Length == 0)
                    return "";

                int separator = fileName.LastIndexOfAny(new[] { '/', '\\' });
                string name = separator > -1 ? fileName.Substring(separator + 1) : fileName;
                int dot = name.LastIndexOf('.');
                if (dot > 0)
                    name = name.Substring(0, dot);

                return name + Options.CPlusOptions.HeaderFileExtension;
            }
        }

        /// <summary>
        /// True for a type parameter of the class being converted.
        /// </summary>
        public bool IsGenericParameter(string name)
        {
            foreach (string parameter in EnclosingTypes.Instance.CurrentGenericParameters)
            {
                if (parameter == name)
                    return true;
            }

            return JavaConversion.IsClassGenericParameter(name);
        }

        /// <summary>
        /// True for a type nested in one of the file's classes.
        /// </summary>
        public bool IsNestedType(string name)
        {
            JavaConversion.ResolveOuterType(name, out bool found);
            return found;
        }
    }
}
