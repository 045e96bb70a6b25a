namespace Simple.FileFunctions;

/// <summary>
/// How much Diag writes. The numbers are what a "/d:N" switch and a host's int level carry
/// (0 off, 1 error ... 4 verbose); the other names stand for the same numbers, Trace beyond them.
/// </summary>
public enum DiagLevel
{
    Off = 0,
    None = 0,
    Error = 1,
    Headline = 1,
    Warning = 2,
    Warn = 2,
    Step = 2,
    Info = 3,
    Verbose = 4,
    Debug = 4,
    Trace = 5
}
