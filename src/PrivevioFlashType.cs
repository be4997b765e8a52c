/*
 * Two-value enum: NOR is 0, NAND is 1, with explicit numeric values.
 */
namespace ImageTool
{
    public enum PrivevioFlashType
    {
        NOR = 0,
        NAND = 1
    }
}
