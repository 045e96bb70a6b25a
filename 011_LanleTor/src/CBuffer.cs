using System;
using System.Runtime.InteropServices;

namespace LanleTor
{
  /// <summary>
  /// Class working as wrapper for unmanaged memory block
  /// </summary>
  public class CBuffer
  {
    /// <summary>
    /// Owned by this instance and freed only in the finalizer, so the memory lives until garbage
    /// collection and must not be used after the object becomes unreachable.
    /// </summary>
    private IntPtr m_ptrBuff;
    private Int32 m_iBuffSize;

    /// <summary>
    /// Pointer to buffer
    /// </summary>
    public IntPtr BuffPtr
    {
      get
      {
        return m_ptrBuff;
      }
    }

    /// <summary>
    /// Buffer size
    /// </summary>
    public Int32 Size
    {
      get
      {
        return m_iBuffSize;
      }
    }

    /// <summary>
    /// Buffer constructor
    /// </summary>
    public CBuffer(Int32 iSize)
    {
      m_iBuffSize = iSize;
      // The contents are uninitialized. ToString() without a size reads up to the first zero byte,
      // so the buffer must hold one.
      m_ptrBuff = Marshal.AllocHGlobal(iSize);
    }
    /// <summary>
    /// Converts buffer location as ANSI string
    /// </summary>
    public override String ToString()
    {
      return Marshal.PtrToStringAnsi(m_ptrBuff);
    }
    /// <summary>
    /// Converts buffer to string
    /// </summary>
    /// <param name="iSize">Size of data to be converted from buffer</param>
    public String ToString(Int32 iSize)
    {
      // iSize is a character count. It must not exceed Size, since the read is not checked against
      // the buffer.
      return Marshal.PtrToStringAnsi(m_ptrBuff, iSize);
    }

    /// <summary>
    /// destructor
    /// </summary>
    ~CBuffer()
    {
      Marshal.FreeHGlobal(m_ptrBuff);
    }
  }
}
