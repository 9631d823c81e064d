using JavaToCPlusLogic;

/// <summary>
/// Which standard C++ exceptions the converted code may construct with a message.
/// </summary>
internal static class StandardExceptionSettings
{
    private const string BasicOnlyKey = "basic_standard_exceptions_only";

    /// <summary>
    /// When set, only std::exception, std::invalid_argument, std::out_of_range and
    /// std::runtime_error count as standard exceptions; std::overflow_error is left out.
    /// </summary>
    public static bool BasicOnly
    {
        get { return DorbevoOptions.GetOption(BasicOnlyKey, false); }
    }
}
