/*
 * Declares a packed, sequential four-int touch record for native interop; the wrapper class is
 * empty.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class tTouchData
{
    public int m_x;
    public int m_y;
    public int m_ID;
    public int m_Time;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class WinTouchInputWrapper
{
}
