/*
 * Lets code report a message at an AlarmLevel, either raw or formatted.
 */
namespace ImageTool
{
    public interface AlarmInterface
    {
        void HandleAlarm(AlarmLevel level, string text);

        void HandleAlarm(AlarmLevel level, string format, params object[] objects);
    }
}
