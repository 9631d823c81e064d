namespace JavaToCPlus
{
    /// <summary>
    /// C++20 module names for the converted files.
    /// </summary>
    public static class ModuleNames
    {
        private static readonly string[] FileExtensions = { ".h", ".hpp", ".cpp", ".ixx", ".cppm" };

        /// <summary>
        /// The module name is the file name without folder and without its C++ file extension, so
        /// "src/Foo.h" gives "Foo". A name with no such extension keeps its dots ("a.b.Foo").
        /// </summary>
        public static string FromFileName(string fileName)
        {
            int separator = fileName.LastIndexOfAny(new[] { '/', '\\' });
            string name = separator > -1 ? fileName.Substring(separator + 1) : fileName;
            foreach (string extension in FileExtensions)
            {
                if (name.EndsWith(extension, System.StringComparison.OrdinalIgnoreCase))
                    return name.Substring(0, name.Length - extension.Length);
            }

            return name;
        }
    }
}
