/// <summary>
/// Paths of files the converter adds to the converted project.
/// </summary>
internal static class ProjectPaths
{
    /// <summary>
    /// Helper class files are added at the root of the converted project, so the path is the file
    /// name itself with '/' as the separator. For example "sub\dorbevo_string_helper.h" gives
    /// "sub/dorbevo_string_helper.h".
    /// </summary>
    public static string GetNewConvertedClassFilePath(string fileName)
    {
        return fileName.Replace('\\', '/').TrimStart('/');
    }
}
