/*
 * Three severities; AlarmUtils maps each one to a message box icon.
 */
namespace ImageTool
{
    public enum AlarmLevel
    {
        Info,
        Warning,
        Error
    }
}
