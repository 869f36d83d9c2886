/*
 * Declares C# bindings to two functions in the native CursorPlugin library, keyed by integer
 * cursor ids.
 */
using System.Runtime.InteropServices;

public class HardwareCursors
{
    [DllImport("CursorPlugin", EntryPoint = "SetCurrentCursor")]
    public static extern void SetCurrentCursor(int id);

    [DllImport("CursorPlugin", EntryPoint = "InitializeCursor")]
    public static extern void InitializeCursor(int id, string path);
}
