/*
 * Two-value enum: DEFAULT is 0, BOOT is 1, matching each member's numeric value.
 */
namespace ImageTool
{
    public enum PrivevioBootCfg
    {
        DEFAULT = 0,
        BOOT = 1
    }
}
